namespace Branelia.DiagnosticTool.Api.Interface
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class ApiClient
    {

        /// <summary>
        /// Deletes a device by id
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task DevicesDELETEAsync(int id) {
                return DevicesDELETEAsync(id, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Gets the feature list of the provider
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<GetFeatureListResultDto> FeaturesGETAsync(string providerName, string providerKey) {
                return FeaturesGETAsync(providerName, providerKey, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Updates value of a single feature by feature name
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task FeaturesPUTAsync(string providerName, string providerKey, UpdateFeaturesDto body) {
                return FeaturesPUTAsync(providerName, providerKey, body, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Gets a list of available firmware packages for the current tenant architecture.
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FirmwareDto>> AvailableVersionsAsync() {
                return AvailableVersionsAsync(System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Gets a list of available firmware packages for the current tenant architecture.
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FirmwareDto>> AvailableVersionsForAsync(System.Nullable<FirmwareType> firmwareType) {
                return AvailableVersionsForAsync(firmwareType, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Gets a list of newer firmware packages for the current tenant and device architecture, based on the provided device versions. The sort order is ascending.
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FirmwareDto>> NewerVersionsForAsync(string articleNumber, System.Nullable<FirmwareType> firmwareType, string hWVersion, string sWVersion) {
                return NewerVersionsForAsync(articleNumber, firmwareType, hWVersion, sWVersion, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Gets a firmware package for the current tenant architecture.
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<FirmwareDto> FirmwareVersionForAsync(System.Nullable<FirmwareType> firmwareType, string sWVersion) {
                return FirmwareVersionForAsync(firmwareType, sWVersion, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Downloads a firmware package.
        /// </summary>
    /// <returns>OK</returns>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<FileResponse> DownloadAsync(FirmwareDto body) {
                return DownloadAsync(body, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Uploads a firmware package.
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<FirmwareDto> UploadFirmwareVersionAsync(string articleNumber, string hash, FileParameter file, System.Nullable<FirmwareType> firmwareType) {
                return UploadFirmwareVersionAsync(articleNumber, hash, file, firmwareType, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Gets a list of HIP's
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<CentixHIPDtoPagedResultDto> HIPAsync(System.Nullable<System.DateTimeOffset> creationTime, System.Nullable<int> page) {
                return HIPAsync(creationTime, page, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Creates a HIP and makes a pdf of it
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<HIPDto> WithPdfAsync(CreateUpdateHIPDto body) {
                return WithPdfAsync(body, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Authenticates user and gets the access token
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<AbpLoginResult> LoginAsync(UserLoginInfo body) {
                return LoginAsync(body, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Clears all cookies of the authenticated identity
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task LogoutAsync() {
                return LogoutAsync(System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Authenticates user with given username and password
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<AbpLoginResult> CheckPasswordAsync(UserLoginInfo body) {
                return CheckPasswordAsync(body, System.Threading.CancellationToken.None);
            }

    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task OpenAndCloseTimeAsync(System.Collections.Generic.IEnumerable<CreateUpdateOpenAndCloseTimeDto> body) {
                return OpenAndCloseTimeAsync(body, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Gets a list of parameters
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<ParameterDtoPagedResultDto> ParameterGETAsync(string filterValue, string specificFilterValue, System.Nullable<System.DateTimeOffset> modifiedDate, System.Nullable<bool> loadSoftDeleted, string sorting, System.Nullable<int> skipCount, System.Nullable<int> maxResultCount) {
                return ParameterGETAsync(filterValue, specificFilterValue, modifiedDate, loadSoftDeleted, sorting, skipCount, maxResultCount, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Creates a new parameter
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<ParameterDto> ParameterPOSTAsync(CreateUpdateParameterDto body) {
                return ParameterPOSTAsync(body, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Gets a parameter by id
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<ParameterDtoPagedResultDto> ParameterGET2Async(int id) {
                return ParameterGET2Async(id, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Updates a parameter by id
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<ParameterDto> ParameterPUTAsync(int id, CreateUpdateParameterDto body) {
                return ParameterPUTAsync(id, body, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Deletes a parameter by id
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task ParameterDELETEAsync(int id) {
                return ParameterDELETEAsync(id, System.Threading.CancellationToken.None);
            }

        /// <summary>
        /// Gets the permission list of the role
        /// </summary>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    public virtual System.Threading.Tasks.Task<GetPermissionListResultDto> PermissionsGETAsync(string providerName, string providerKey) {
                return PermissionsGETAsync(providerName, providerKey, System.Threading.CancellationToken.None);
            }
    }
}
