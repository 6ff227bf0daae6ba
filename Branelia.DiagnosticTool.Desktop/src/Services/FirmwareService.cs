/*
 * Finds and fetches battery firmware. The async lookup asks the web API for versions newer than
 * the given one, groups them by firmware type with the newest first, and records in the local
 * Firmware table each version not already there. The synchronous lookup reads only that table.
 * PrepareFirmwareForUpload downloads one version into the data folder's firmware subfolder, and
 * the PreparedFirmware it returns deletes that file on Dispose. Versions are ordered with
 * ParseVersion rather than as strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Essentials;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    /// <summary>
    /// Battery firmware: the newer versions the web API offers (kept in the local Firmware table),
    /// the newest known one, and its file ready for the bootloader.
    /// </summary>
    public class FirmwareService
    {
        private const string FirmwareFolder = "firmware";

        private readonly ApiService apiService;
        private readonly IMapper mapper;

        public FirmwareService(ApiService apiService, IMapper mapper)
        {
            this.apiService = apiService;
            this.mapper = mapper;
        }

        /// <summary>
        /// The newest firmware stored for the article and hardware version, or null.
        /// </summary>
        public Firmware GetLatestFirmwareVersion(string articleNumber, int? hardwareVersion)
        {
            var hardware = hardwareVersion?.ToString();
            using (var context = new SDTContext())
            {
                // The rows are loaded with ToList before sorting because ParseVersion runs in
                // memory, not in the query. Sorting this way puts "1.10" above "1.9", which a
                // string sort would reverse.
                return context.Firmware.Where(x => x.ArticleNumber == articleNumber && x.HWVersion == hardware).ToList()
                    .OrderByDescending(x => ParseVersion(x.SWVersion)).FirstOrDefault();
            }
        }

        /// <summary>
        /// The versions newer than the given one the web API offers, per firmware type, newest first.
        /// </summary>
        public async Task<FirmwarePackage> GetLatestFirmwareVersion(string articleNumber, FirmwareType firmwareType, string hardwareVersion, string softwareVersion)
        {
            var newer = await apiService.GetNewerFirmwareFor(articleNumber, firmwareType, hardwareVersion, softwareVersion);
            var package = new FirmwarePackage();
            foreach (var group in newer.GroupBy(x => x.FirmwareType))
            {
                package[group.Key] = group.Select(x => mapper.Map<Firmware>(x)).OrderByDescending(x => ParseVersion(x.SWVersion)).ToList();
            }

            using (var context = new SDTContext())
            {
                foreach (var firmware in package.Values.SelectMany(x => x))
                {
                    // A version already stored with the same article, hardware and software
                    // version is skipped, so repeated lookups add no duplicates.
                    if (!context.Firmware.Any(x => x.ArticleNumber == firmware.ArticleNumber && x.HWVersion == firmware.HWVersion && x.SWVersion == firmware.SWVersion))
                    {
                        context.Firmware.Add(new Firmware { ArticleNumber = firmware.ArticleNumber, HWVersion = firmware.HWVersion, SWVersion = firmware.SWVersion, Hash = firmware.Hash });
                    }
                }
                await context.SaveChangesAsync();
            }
            return package;
        }

        /// <summary>
        /// Downloads the battery firmware into the program's data folder; disposing the result
        /// deletes the file.
        /// </summary>
        public async Task<PreparedFirmware> PrepareFirmwareForUpload(Firmware firmware)
        {
            // The file name joins article, hardware and software version, for example
            // "X_3_2.0.bin". Downloading the same version again overwrites the file, since
            // File.Create truncates it.
            var path = Path.Combine(LocalDataProvider.GetRoot(FirmwareFolder), $"{firmware.ArticleNumber}_{firmware.HWVersion}_{firmware.SWVersion}.bin");
            // The request always asks for the Battery firmware type, whatever the stored row was
            // looked up for.
            var request = new FirmwareDto
            {
                Id = firmware.Id,
                ArticleNumber = firmware.ArticleNumber,
                FirmwareType = FirmwareType.Battery,
                HwVersion = firmware.HWVersion,
                SwVersion = firmware.SWVersion,
                Hash = firmware.Hash
            };
            // Both streams are closed before the path is returned, so the file is complete and
            // unlocked when the caller opens it.
            using (var download = await apiService.DownloadFirmware(request))
            using (var file = File.Create(path))
            {
                await download.CopyToAsync(file);
            }
            return new PreparedFirmware(path);
        }

        /// <summary>
        /// Tries a full version parse first, then a bare integer read as major.0 (so "7" becomes
        /// 7.0), and otherwise falls back to 0.0. Versions that cannot be parsed therefore sort to
        /// the bottom.
        /// </summary>
        private static Version ParseVersion(string version) => System.Version.TryParse(version, out var parsed) ? parsed
            : int.TryParse(version, out var number) ? new Version(number, 0) : new Version();

        /// <summary>
        /// Use this inside a using block: the file exists only until Dispose.
        /// </summary>
        public sealed class PreparedFirmware : IDisposable
        {
            public PreparedFirmware(string path) => Path = path;

            public string Path { get; }

            public void Dispose() => File.Delete(Path);
        }
    }
}
