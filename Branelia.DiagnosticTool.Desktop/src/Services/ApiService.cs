/*
 * Reaches the web API through a single shared HttpClient that has a 30-second timeout, and writes
 * whether the service is reachable into the shared SessionData. Most methods pass straight through
 * to the generated client. A few turn 404 or 204 answers into null or a verdict instead of letting
 * the exception through. The API client, the reachability probe and image downloads all use the
 * same HttpClient, so Dispose ends all three. LogService reads the ConnectionAvailable flag that
 * CheckAndSetWebServiceAvailability sets here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Serilog;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    /// <summary>
    /// The program's way to the maker's web API (address from App.config, setting
    /// "ApiBaseAddress"), through the generated ApiClient. Calls throw ApiException on an error answer.
    /// </summary>
    public partial class ApiService : IDisposable
    {
        private readonly SessionData sessionData;
        private readonly HttpClient httpClient;
        private readonly ApiClient apiClient;

        public ApiService(SessionData sessionData)
        {
            this.sessionData = sessionData;
            // The thirty-second limit applies to every request on this client, API calls and image
            // downloads alike, because they share it.
            httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
            apiClient = new ApiClient(AppSettings.ApiBaseAddress, httpClient);
        }

        /// <summary>
        /// The web service counts as available when its address answers at all.
        /// </summary>
        public async Task CheckAndSetWebServiceAvailability()
        {
            try
            {
                // Any answer counts as reachable, even one with an error status. Only an
                // exception, such as a timeout or a failed connection, reaches the catch. The
                // response is disposed at once because only its arrival matters.
                using (await httpClient.GetAsync(apiClient.BaseUrl))
                {
                    sessionData.ConnectionAvailable = true;
                }
            }
            catch (Exception e)
            {
                Log.Warning(e, "Web service not available");
                sessionData.ConnectionAvailable = false;
            }
        }

        /// <summary>
        /// The registered rescue tool; a tool not registered gives an ApiException (404).
        /// </summary>
        public Task<RescueToolDto> CheckRescueToolExist(string articleNumber, string serialNumber) => apiClient.RescueToolGETAsync(articleNumber, serialNumber);

        /// <summary>
        /// Whether article and serial may be registered: Valid when no rescue tool has them,
        /// AlreadyExists when one has, Error when the web service cannot tell.
        /// </summary>
        public async Task<GetValidateSerialNumberManagementResult> GetValidateSerialNumberManagementResultAsync(string articleNumber, string serialNumber)
        {
            try
            {
                // A non-null rescue tool means the article and serial are taken, and a null result
                // reads as free.
                return await CheckRescueToolExist(articleNumber, serialNumber) != null
                    ? GetValidateSerialNumberManagementResult.AlreadyExists
                    : GetValidateSerialNumberManagementResult.Valid;
            }
            catch (ApiException e) when (e.StatusCode == 404 || e.StatusCode == 204)
            {
                // The generated client throws for 404 or 204, which here means no tool holds the
                // pair, so the result is Valid rather than an error.
                return GetValidateSerialNumberManagementResult.Valid;
            }
            catch (Exception e)
            {
                // Any other failure, from the network or the server, is logged and reported as
                // Error so the caller can decline to decide.
                Log.Error(e, "Could not validate {ArticleNumber} {SerialNumber}", articleNumber, serialNumber);
                return GetValidateSerialNumberManagementResult.Error;
            }
        }

        public Task<RescueToolDto> CreateRescueTool(CreateUpdateRescueToolDto rescueTool) => apiClient.RescueToolPOSTAsync(rescueTool);

        public Task CreateArticleRevisionSerialMutationAsync(CreateUpdateArticleRevisionSerialMutationDto mutation) => apiClient.ArticleRevisionSerialMutationAsync(mutation);

        /// <summary>
        /// The configuration of article and revision, or null when the web API holds none.
        /// </summary>
        public async Task<ConfigurationJsonExportDto> GetConfiguration(string articleNumber, string revisionNumber)
        {
            try
            {
                return await apiClient.JsonExportAsync(articleNumber, revisionNumber);
            }
            catch (ApiException e) when (e.StatusCode == 404 || e.StatusCode == 204)
            {
                // Only 404 and 204 become null; every other ApiException still reaches the caller.
                return null;
            }
        }

        public Task<FirmwareDto> GetFirmwareFor(FirmwareType firmwareType, string softwareVersion) => apiClient.FirmwareVersionForAsync(firmwareType, softwareVersion);

        public Task<ICollection<FirmwareDto>> GetNewerFirmwareFor(string articleNumber, FirmwareType firmwareType, string hardwareVersion, string softwareVersion)
            => apiClient.NewerVersionsForAsync(articleNumber, firmwareType, hardwareVersion, softwareVersion);

        /// <summary>
        /// The caller owns the returned stream and must dispose it, as FirmwareService does with a
        /// using block.
        /// </summary>
        public async Task<Stream> DownloadFirmware(FirmwareDto firmware) => (await apiClient.DownloadAsync(firmware)).Stream;

        public Task PostHIPEntry(CreateUpdateHIPDto hip) => apiClient.WithPdfAsync(hip);

        public Task PostToolCheckEntryAsync(CreateUpdateToolCheckDto toolCheck) => apiClient.CreateToolCheckAsync(toolCheck, CancellationToken.None);

        public Task PostOpenAndCloseTimeAsync(List<CreateUpdateOpenAndCloseTimeDto> openAndCloseTimes) => apiClient.OpenAndCloseTimeAsync(openAndCloseTimes);

        public Task PostRescueToolLogEntries(List<CreateUpdateRescueToolLogDto> logs) => apiClient.RescueToolLogAsync(logs);

        public Task PostRescueToolDataEntries(List<CreateUpdateRescueToolDataDto> data) => apiClient.RescueToolDataAsync(data);

        public Task PostBatteryDataEntries(List<CreateUpdateBatteryDataDto> data) => apiClient.BatteryDataAsync(data);

        public Task PostLogEntries(List<CreateUpdateStoreLogEntryDto> logEntries) => apiClient.StoreLogEntryAsync(logEntries);

        public Task<UserInformationDto> GetUserInformationAsync(User user) => apiClient.UserInformationAsync(user.Username);

        /// <summary>
        /// The image at url, or null when it cannot be had.
        /// </summary>
        public async Task<Stream> DownloadImage(string url)
        {
            // An HTTP error status gives null instead of an exception, but a network failure still
            // throws from GetAsync.
            using (var response = await httpClient.GetAsync(url))
            {
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                // The body is copied into memory so it outlives the disposed response. Rewinding
                // to position 0 lets the reader start at the first byte.
                var image = new MemoryStream();
                await response.Content.CopyToAsync(image);
                image.Position = 0;
                return image;
            }
        }

        /// <summary>
        /// The newest setup version as "major.minor.build".
        /// </summary>
        public Task<string> GetLatestVersionNumber() => apiClient.LatestSetupVersionAsync();

        /// <summary>
        /// This ends the shared HttpClient, so no call on this service works afterwards.
        /// </summary>
        public void Dispose()
        {
            httpClient.Dispose();
        }
    }

    /// <summary>
    /// Valid and AlreadyExists come from the web API's answer, and Error covers any failure to get
    /// one.
    /// </summary>
    public enum GetValidateSerialNumberManagementResult
    {
        Valid,
        AlreadyExists,
        Error
    }
}
