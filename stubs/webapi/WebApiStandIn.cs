// Stand-in for the maker's web API, which can't be had here. A small HTTP server on loopback that serves
// the operations the desktop calls through Branelia.DiagnosticTool.Api.Interface.ApiClient, from an
// in-memory store seeded from webapi-data.json: what is posted is stored, lookups answer from what it
// holds, and 404 (with an error body) where the real API says not found.
// Run: mono Branelia.DiagnosticTool.WebApiStandIn.exe [port] [data file]   (default http://127.0.0.1:5080/)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Branelia.DiagnosticTool.Api.Interface;
using Newtonsoft.Json;

namespace Branelia.DiagnosticTool.Stubs
{
    /// <summary>
    /// What the stand-in holds: the seed (configurations, firmware, files, users, registered rescue tools,
    /// latest setup version) and what has been posted, per operation path.
    /// </summary>
    public class WebApiData
    {
        public string LatestSetupVersion { get; set; }
        public List<FirmwareDto> Firmware { get; set; } = new List<FirmwareDto>();
        public Dictionary<string, byte[]> Files { get; set; } = new Dictionary<string, byte[]>();
        public List<ConfigurationJsonExportDto> Configurations { get; set; } = new List<ConfigurationJsonExportDto>();
        public List<RescueToolDto> RescueTools { get; set; } = new List<RescueToolDto>();
        public Dictionary<string, UserInformationDto> Users { get; set; } = new Dictionary<string, UserInformationDto>(StringComparer.OrdinalIgnoreCase);
        public List<CentixHIPDto> HIPs { get; set; } = new List<CentixHIPDto>();
        public Dictionary<string, List<object>> Posted { get; set; } = new Dictionary<string, List<object>>();
    }

    public class WebApiStandIn : IDisposable
    {
        private const int HipPageSize = 10;

        // Operations that only store what is posted: path and the type of the body.
        private static readonly Dictionary<string, Type> StoredBodies = new Dictionary<string, Type>
        {
            { "/api/app/tool-check", typeof(CreateUpdateToolCheckDto) },
            { "/api/app/article-revision-serial-mutation", typeof(CreateUpdateArticleRevisionSerialMutationDto) },
            { "/api/app/open-and-close-time", typeof(List<CreateUpdateOpenAndCloseTimeDto>) },
            { "/api/app/rescue-tool-log", typeof(List<CreateUpdateRescueToolLogDto>) },
            { "/api/app/rescue-tool-data", typeof(List<CreateUpdateRescueToolDataDto>) },
            { "/api/app/battery-data", typeof(List<CreateUpdateBatteryDataDto>) },
            { "/api/app/store-log-entry", typeof(List<CreateUpdateStoreLogEntryDto>) },
            { "/api/app/configuration", typeof(CreateUpdateConfigurationDto) },
        };

        private readonly HttpListener listener = new HttpListener();

        public WebApiStandIn(string dataFile)
        {
            Data = JsonConvert.DeserializeObject<WebApiData>(File.ReadAllText(dataFile));
        }

        public WebApiData Data { get; }

        public string BaseUrl { get; private set; }

        /// <summary>
        /// Starts listening on 127.0.0.1; port 0 takes a free port.
        /// </summary>
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "webapi-data.json");
            var standIn = new WebApiStandIn(dataFile);
            standIn.Start(port);
            Console.WriteLine($"Web API stand-in listening on {standIn.BaseUrl} (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    lock (Data)
                    {
                        Handle(context.Request, context.Response);
                    }
                }
                catch (Exception ex)
                {
                    Reply(context.Response, 500, Error(ex.Message));
                }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
            var query = request.QueryString;
            var body = new StreamReader(request.InputStream).ReadToEnd();

            if (request.HttpMethod == "POST" && StoredBodies.TryGetValue(path, out var bodyType))
            {
                var posted = JsonConvert.DeserializeObject(body, bodyType);
                if (!Data.Posted.ContainsKey(path))
                    Data.Posted[path] = new List<object>();
                Data.Posted[path].Add(posted);
                if (path == "/api/app/article-revision-serial-mutation")
                    Mutate((CreateUpdateArticleRevisionSerialMutationDto)posted);
                if (path == "/api/app/configuration")
                    Reply(response, 200, CreatedConfiguration((CreateUpdateConfigurationDto)posted));
                else
                    Reply(response, 200, null);
                return;
            }

            switch (request.HttpMethod + " " + path)
            {
                case "GET /api/app/firmware/newer-versions-for":
                    var current = ParseVersion(query["sWVersion"]);
                    Reply(response, 200, Data.Firmware
                        .Where(f => f.ArticleNumber == query["articleNumber"] && f.FirmwareType == ParseFirmwareType(query["firmwareType"]))
                        .Where(f => query["hWVersion"] == null || f.HwVersion == query["hWVersion"])
                        .Where(f => ParseVersion(f.SwVersion) > current)
                        .OrderBy(f => ParseVersion(f.SwVersion)).ToList());
                    return;
                case "GET /api/app/firmware/firmware-version-for":
                    ReplyFound(response, Data.Firmware.FirstOrDefault(f => f.FirmwareType == ParseFirmwareType(query["firmwareType"]) && f.SwVersion == query["sWVersion"]));
                    return;
                case "POST /api/app/firmware/download":
                    var firmware = JsonConvert.DeserializeObject<FirmwareDto>(body);
                    ReplyFile(response, $"firmware-{firmware.Id}.bin", "application/octet-stream");
                    return;
                case "GET /api/app/configuration/json-export":
                    ReplyFound(response, Data.Configurations.FirstOrDefault(c => c.ArticleNumber == query["articleNumber"] && c.RevisionNumber == query["revisionNumber"]));
                    return;
                case "GET /api/app/rescue-tool":
                    ReplyFound(response, FindRescueTool(query["articleNumber"], query["serialNumber"]));
                    return;
                case "POST /api/app/rescue-tool":
                    var tool = JsonConvert.DeserializeObject<CreateUpdateRescueToolDto>(body);
                    var rescueTool = new RescueToolDto { Id = Data.RescueTools.Count + 1, ArticleNumber = tool.ArticleNumber, SerialNumber = tool.SerialNumber, CreationTime = DateTimeOffset.UtcNow };
                    Data.RescueTools.Add(rescueTool);
                    Reply(response, 200, rescueTool);
                    return;
                case "POST /api/app/hip/with-pdf":
                    Reply(response, 200, new HIPDto { Id = StoreHIP(JsonConvert.DeserializeObject<CreateUpdateHIPDto>(body)) });
                    return;
                case "GET /api/app/hip":
                    var since = query["creationTime"] == null ? DateTimeOffset.MinValue : DateTimeOffset.Parse(query["creationTime"]);
                    var hips = Data.HIPs.Where(h => h.SavedDate >= since).ToList();
                    var page = query["page"] == null ? 1 : int.Parse(query["page"]);
                    Reply(response, 200, new CentixHIPDtoPagedResultDto { TotalCount = hips.Count, Items = hips.Skip((page - 1) * HipPageSize).Take(HipPageSize).ToList() });
                    return;
                case "GET /api/app/user-information":
                    Data.Users.TryGetValue(query["userName"] ?? "", out var user);
                    ReplyFound(response, user == null ? null : new UserInformationDto
                    {
                        CompanyAddress = user.CompanyAddress,
                        CompanyCity = user.CompanyCity,
                        CompanyZipcode = user.CompanyZipcode,
                        LogoUrl = user.LogoUrl == null ? null : BaseUrl + user.LogoUrl,
                        SignatureUrl = user.SignatureUrl == null ? null : BaseUrl + user.SignatureUrl,
                    });
                    return;
                case "GET /api/app/setup/latest-version":
                    ReplyFound(response, Data.LatestSetupVersion);
                    return;
            }

            if (request.HttpMethod == "GET" && path.StartsWith("/files/"))
                ReplyFile(response, request.Url.AbsolutePath.Substring("/files/".Length), path.EndsWith(".png") ? "image/png" : "application/pdf");
            else
                Reply(response, 404, Error($"No operation {request.HttpMethod} {path}"));
        }

        private RescueToolDto FindRescueTool(string articleNumber, string serialNumber) =>
            Data.RescueTools.FirstOrDefault(t => t.ArticleNumber == articleNumber && t.SerialNumber == serialNumber);

        /// <summary>
        /// A mutation moves the registration of the old article and serial to the new ones, unless the new
        /// ones are registered already.
        /// </summary>
        private void Mutate(CreateUpdateArticleRevisionSerialMutationDto mutation)
        {
            var registered = FindRescueTool(mutation.OldArticleNumber, mutation.OldSerialNumber);
            if (registered != null && FindRescueTool(mutation.NewArticleNumber, mutation.NewSerialNumber) == null)
            {
                registered.ArticleNumber = mutation.NewArticleNumber;
                registered.SerialNumber = mutation.NewSerialNumber;
            }
        }

        private ConfigurationDto CreatedConfiguration(CreateUpdateConfigurationDto configuration) => new ConfigurationDto
        {
            Id = Data.Posted["/api/app/configuration"].Count,
            ArticleNumber = configuration.ArticleNumber,
            RevisionNumber = configuration.RevisionNumber,
            Type = configuration.Type,
            Model = configuration.Model,
            IsSlave = configuration.IsSlave,
            IsEnabled = configuration.IsEnabled,
            DeviceId = configuration.DeviceId,
            CreationTime = DateTimeOffset.UtcNow,
        };

        /// <summary>
        /// Stores the HIP and its PDF; the PDF is served under files/ at the HIP's PdfUrl.
        /// </summary>
        private int StoreHIP(CreateUpdateHIPDto hip)
        {
            var id = Data.HIPs.Count + 1;
            var pdfFile = $"hip-{id}.pdf";
            Data.Files[pdfFile] = hip.Pdf;
            Data.HIPs.Add(new CentixHIPDto
            {
                Id = id,
                Engineer = hip.Engineer,
                EngineerUsername = hip.EngineerUsername,
                EngineerRelation = hip.EngineerRelation,
                Version = hip.Version,
                Model = hip.Model,
                ArticleType = hip.ArticleType,
                ArticleNumber = hip.ArticleNumber,
                SerialNumber = hip.SerialNumber,
                RevisionNumber = hip.RevisionNumber,
                Passed = hip.Passed,
                ExpirationAfterMonths = hip.ExpirationAfterMonths,
                ValidateDate = hip.ValidateDate,
                ExpirationDate = hip.ExpirationDate,
                SavedDate = hip.SavedDate,
                PdfName = hip.PdfName,
                PdfUrl = BaseUrl + "files/" + pdfFile,
            });
            return id;
        }

        private static FirmwareType? ParseFirmwareType(string value) =>
            Enum.TryParse<FirmwareType>(value, true, out var type) ? type : (FirmwareType?)null;

        /// <summary>
        /// Versions compare by their numbers ("1.10.0" is newer than "1.9.0"); a single number counts as major.
        /// </summary>
        private static Version ParseVersion(string value) =>
            Version.TryParse(value != null && value.Contains(".") ? value : value + ".0", out var version) ? version : new Version(0, 0);

        private static RemoteServiceErrorResponse Error(string message) =>
            new RemoteServiceErrorResponse { Error = new RemoteServiceErrorInfo { Message = message } };

        private void ReplyFound(HttpListenerResponse response, object result)
        {
            if (result == null)
                Reply(response, 404, Error("There is no such an entity."));
            else
                Reply(response, 200, result);
        }

        private void ReplyFile(HttpListenerResponse response, string name, string contentType)
        {
            if (!Data.Files.TryGetValue(name, out var content) || content == null)
            {
                Reply(response, 404, Error($"There is no file {name}."));
                return;
            }
            response.ContentType = contentType;
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }

        private static void Reply(HttpListenerResponse response, int status, object result)
        {
            response.StatusCode = status;
            if (result != null)
            {
                var json = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = json.Length;
                response.OutputStream.Write(json, 0, json.Length);
            }
            response.Close();
        }
    }
}
