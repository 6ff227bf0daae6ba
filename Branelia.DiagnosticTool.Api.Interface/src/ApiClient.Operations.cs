namespace Branelia.DiagnosticTool.Api.Interface
{
    using System = global::System;

    public partial class ApiClient
    {
        #pragma warning disable 1591

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task DevicesDELETEAsync(int id, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<object>("DELETE", BuildUrl("/api/app/devices/" + System.Uri.EscapeDataString(ConvertToString(id, System.Globalization.CultureInfo.InvariantCulture))), null, cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<GetFeatureListResultDto> FeaturesGETAsync(string providerName, string providerKey, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<GetFeatureListResultDto>("GET", BuildUrl("/api/app/features", "providerName", providerName, "providerKey", providerKey), null, cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task FeaturesPUTAsync(string providerName, string providerKey, UpdateFeaturesDto body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<object>("PUT", BuildUrl("/api/app/features", "providerName", providerName, "providerKey", providerKey), JsonContent(body), cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FirmwareDto>> AvailableVersionsAsync(System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<System.Collections.Generic.ICollection<FirmwareDto>>("GET", BuildUrl("/api/app/firmware/available-versions"), null, cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FirmwareDto>> AvailableVersionsForAsync(System.Nullable<FirmwareType> firmwareType, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<System.Collections.Generic.ICollection<FirmwareDto>>("GET", BuildUrl("/api/app/firmware/available-versions-for", "firmwareType", firmwareType), null, cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FirmwareDto>> NewerVersionsForAsync(string articleNumber, System.Nullable<FirmwareType> firmwareType, string hWVersion, string sWVersion, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<System.Collections.Generic.ICollection<FirmwareDto>>("GET", BuildUrl("/api/app/firmware/newer-versions-for", "articleNumber", articleNumber, "firmwareType", firmwareType, "hWVersion", hWVersion, "sWVersion", sWVersion), null, cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<FirmwareDto> FirmwareVersionForAsync(System.Nullable<FirmwareType> firmwareType, string sWVersion, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<FirmwareDto>("GET", BuildUrl("/api/app/firmware/firmware-version-for", "firmwareType", firmwareType, "sWVersion", sWVersion), null, cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<FileResponse> DownloadAsync(FirmwareDto body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<FileResponse>("POST", BuildUrl("/api/app/firmware/download"), JsonContent(body), cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<FirmwareDto> UploadFirmwareVersionAsync(string articleNumber, string hash, FileParameter file, System.Nullable<FirmwareType> firmwareType, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<FirmwareDto>("POST", BuildUrl("/api/app/firmware/upload-firmware-version", "articleNumber", articleNumber, "hash", hash, "firmwareType", firmwareType), FileContent(file), cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<CentixHIPDtoPagedResultDto> HIPAsync(System.Nullable<System.DateTimeOffset> creationTime, System.Nullable<int> page, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<CentixHIPDtoPagedResultDto>("GET", BuildUrl("/api/app/hip", "creationTime", creationTime, "page", page), null, cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<HIPDto> WithPdfAsync(CreateUpdateHIPDto body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<HIPDto>("POST", BuildUrl("/api/app/hip/with-pdf"), JsonContent(body), cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<AbpLoginResult> LoginAsync(UserLoginInfo body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<AbpLoginResult>("POST", BuildUrl("/api/app/account/login"), JsonContent(body), cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task LogoutAsync(System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<object>("GET", BuildUrl("/api/app/account/logout"), null, cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<AbpLoginResult> CheckPasswordAsync(UserLoginInfo body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<AbpLoginResult>("POST", BuildUrl("/api/app/account/check-password"), JsonContent(body), cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task OpenAndCloseTimeAsync(System.Collections.Generic.IEnumerable<CreateUpdateOpenAndCloseTimeDto> body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<object>("POST", BuildUrl("/api/app/open-and-close-time"), JsonContent(body), cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<ParameterDtoPagedResultDto> ParameterGETAsync(string filterValue, string specificFilterValue, System.Nullable<System.DateTimeOffset> modifiedDate, System.Nullable<bool> loadSoftDeleted, string sorting, System.Nullable<int> skipCount, System.Nullable<int> maxResultCount, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<ParameterDtoPagedResultDto>("GET", BuildUrl("/api/app/parameter", "FilterValue", filterValue, "SpecificFilterValue", specificFilterValue, "ModifiedDate", modifiedDate, "LoadSoftDeleted", loadSoftDeleted, "Sorting", sorting, "SkipCount", skipCount, "MaxResultCount", maxResultCount), null, cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<ParameterDto> ParameterPOSTAsync(CreateUpdateParameterDto body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<ParameterDto>("POST", BuildUrl("/api/app/parameter"), JsonContent(body), cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<ParameterDtoPagedResultDto> ParameterGET2Async(int id, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<ParameterDtoPagedResultDto>("GET", BuildUrl("/api/app/parameter/" + System.Uri.EscapeDataString(ConvertToString(id, System.Globalization.CultureInfo.InvariantCulture))), null, cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<ParameterDto> ParameterPUTAsync(int id, CreateUpdateParameterDto body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<ParameterDto>("PUT", BuildUrl("/api/app/parameter/" + System.Uri.EscapeDataString(ConvertToString(id, System.Globalization.CultureInfo.InvariantCulture))), JsonContent(body), cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task ParameterDELETEAsync(int id, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<object>("DELETE", BuildUrl("/api/app/parameter/" + System.Uri.EscapeDataString(ConvertToString(id, System.Globalization.CultureInfo.InvariantCulture))), null, cancellationToken);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<GetPermissionListResultDto> PermissionsGETAsync(string providerName, string providerKey, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<GetPermissionListResultDto>("GET", BuildUrl("/api/app/permissions", "providerName", providerName, "providerKey", providerKey), null, cancellationToken);
        }

        /// <summary>
        /// Gets the registered rescue tool by article and serial number; 404 when none is registered
        /// </summary>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<RescueToolDto> RescueToolGETAsync(string articleNumber, string serialNumber)
        {
            return RescueToolGETAsync(articleNumber, serialNumber, System.Threading.CancellationToken.None);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<RescueToolDto> RescueToolGETAsync(string articleNumber, string serialNumber, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<RescueToolDto>("GET", BuildUrl("/api/app/rescue-tool", "articleNumber", articleNumber, "serialNumber", serialNumber), null, cancellationToken);
        }

        /// <summary>
        /// Registers a new rescue tool
        /// </summary>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<RescueToolDto> RescueToolPOSTAsync(CreateUpdateRescueToolDto body)
        {
            return RescueToolPOSTAsync(body, System.Threading.CancellationToken.None);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<RescueToolDto> RescueToolPOSTAsync(CreateUpdateRescueToolDto body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<RescueToolDto>("POST", BuildUrl("/api/app/rescue-tool"), JsonContent(body), cancellationToken);
        }

        /// <summary>
        /// Records a change of article, revision or serial number of a rescue tool
        /// </summary>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task ArticleRevisionSerialMutationAsync(CreateUpdateArticleRevisionSerialMutationDto body)
        {
            return ArticleRevisionSerialMutationAsync(body, System.Threading.CancellationToken.None);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task ArticleRevisionSerialMutationAsync(CreateUpdateArticleRevisionSerialMutationDto body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<object>("POST", BuildUrl("/api/app/article-revision-serial-mutation"), JsonContent(body), cancellationToken);
        }

        /// <summary>
        /// Gets the configuration of an article and revision with its device and parameters; 404 when none exists
        /// </summary>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<ConfigurationJsonExportDto> JsonExportAsync(string articleNumber, string revisionNumber)
        {
            return JsonExportAsync(articleNumber, revisionNumber, System.Threading.CancellationToken.None);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<ConfigurationJsonExportDto> JsonExportAsync(string articleNumber, string revisionNumber, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<ConfigurationJsonExportDto>("GET", BuildUrl("/api/app/configuration/json-export", "articleNumber", articleNumber, "revisionNumber", revisionNumber), null, cancellationToken);
        }

        /// <summary>
        /// Creates a configuration
        /// </summary>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<ConfigurationDto> ConfigurationPOSTAsync(CreateUpdateConfigurationDto body)
        {
            return ConfigurationPOSTAsync(body, System.Threading.CancellationToken.None);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<ConfigurationDto> ConfigurationPOSTAsync(CreateUpdateConfigurationDto body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<ConfigurationDto>("POST", BuildUrl("/api/app/configuration"), JsonContent(body), cancellationToken);
        }

        /// <summary>
        /// Stores rescue tool error logs
        /// </summary>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task RescueToolLogAsync(System.Collections.Generic.IEnumerable<CreateUpdateRescueToolLogDto> body)
        {
            return RescueToolLogAsync(body, System.Threading.CancellationToken.None);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task RescueToolLogAsync(System.Collections.Generic.IEnumerable<CreateUpdateRescueToolLogDto> body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<object>("POST", BuildUrl("/api/app/rescue-tool-log"), JsonContent(body), cancellationToken);
        }

        /// <summary>
        /// Stores rescue tool data
        /// </summary>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task RescueToolDataAsync(System.Collections.Generic.IEnumerable<CreateUpdateRescueToolDataDto> body)
        {
            return RescueToolDataAsync(body, System.Threading.CancellationToken.None);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task RescueToolDataAsync(System.Collections.Generic.IEnumerable<CreateUpdateRescueToolDataDto> body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<object>("POST", BuildUrl("/api/app/rescue-tool-data"), JsonContent(body), cancellationToken);
        }

        /// <summary>
        /// Stores battery data
        /// </summary>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task BatteryDataAsync(System.Collections.Generic.IEnumerable<CreateUpdateBatteryDataDto> body)
        {
            return BatteryDataAsync(body, System.Threading.CancellationToken.None);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task BatteryDataAsync(System.Collections.Generic.IEnumerable<CreateUpdateBatteryDataDto> body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<object>("POST", BuildUrl("/api/app/battery-data"), JsonContent(body), cancellationToken);
        }

        /// <summary>
        /// Stores log entries of the desktop program
        /// </summary>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task StoreLogEntryAsync(System.Collections.Generic.IEnumerable<CreateUpdateStoreLogEntryDto> body)
        {
            return StoreLogEntryAsync(body, System.Threading.CancellationToken.None);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task StoreLogEntryAsync(System.Collections.Generic.IEnumerable<CreateUpdateStoreLogEntryDto> body, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<object>("POST", BuildUrl("/api/app/store-log-entry"), JsonContent(body), cancellationToken);
        }

        /// <summary>
        /// Gets the company information of a user with the urls of its logo and signature; 404 for an unknown user
        /// </summary>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<UserInformationDto> UserInformationAsync(string userName)
        {
            return UserInformationAsync(userName, System.Threading.CancellationToken.None);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<UserInformationDto> UserInformationAsync(string userName, System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<UserInformationDto>("GET", BuildUrl("/api/app/user-information", "userName", userName), null, cancellationToken);
        }

        /// <summary>
        /// Gets the version number (x.y.z) of the latest setup of the desktop program
        /// </summary>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<string> LatestSetupVersionAsync()
        {
            return LatestSetupVersionAsync(System.Threading.CancellationToken.None);
        }

        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual System.Threading.Tasks.Task<string> LatestSetupVersionAsync(System.Threading.CancellationToken cancellationToken)
        {
            return SendAsync<string>("GET", BuildUrl("/api/app/setup/latest-version"), null, cancellationToken);
        }

        private System.Net.Http.HttpContent FileContent(FileParameter file)
        {
            var content = new System.Net.Http.MultipartFormDataContent();
            if (file == null)
                return content;
            var fileContent = new System.Net.Http.StreamContent(file.Data);
            if (!string.IsNullOrEmpty(file.ContentType))
                fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(file.ContentType);
            content.Add(fileContent, "file", string.IsNullOrEmpty(file.FileName) ? "file" : file.FileName);
            return content;
        }

        #pragma warning restore 1591
    }
}
