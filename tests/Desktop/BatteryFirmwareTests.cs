/*
 * Runs the battery firmware path end to end. FirmwareService asks the web API for the newest
 * battery package for an article, hardware and software version; the HDQ service then hands its
 * serial port over to BootloaderService, which flashes the downloaded file. The handover needs a
 * fixed order: pause the worker and wait until it is paused, switch the battery to its bootloader,
 * close the HDQ interface, and only then open the bootloader on the same port. The HDQ service is
 * resumed once the bootloader is disposed.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Bootloader;
using Branelia.DiagnosticTool.Bootloader.Enums;
using Branelia.DiagnosticTool.Desktop;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.HDQ.ToolCommands;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.Stubs;
using Branelia.DiagnosticTool.Tests.HDQ;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Desktop
{
    /// <summary>
    /// The battery firmware update as BatteryViewModel runs it: CheckFirmwareAvailability through
    /// FirmwareService and the web API stand-in, then UpdateFirmwareClicked through the HDQ
    /// adapter stand-in and the native bootloader stand-in on the adapter's port.
    /// </summary>
    [Collection(AdapterAndDataFolderCollection.Name)]
    public class BatteryFirmwareTests
    {
        [Fact]
        public async Task NewerFirmwareIsFoundAndFlashedOnTheAdapterPort()
        {
            using (new TestDataFolder())
            using (var webApi = new WebApiStandIn("webapi-data.json"))
            {
                webApi.Start();
                AppSettings.ApiBaseAddress = webApi.BaseUrl;
                using (var apiService = new ApiService(new SessionData()))
                {
                    var firmwareService = new FirmwareService(apiService, DiagnosticDataTests.ProgramMapper());
                    // Hardware 3 with software 1, then with software 2 (current).
                    var battery = new BatteryCharacteristics { ArticleNumber = "100123", Revision = 0x0301 };
                    var package = await firmwareService.GetLatestFirmwareVersion(battery.ArticleNumber, FirmwareType.Battery, battery.HWVersion.ToString(), battery.SWVersion.ToString());
                    Assert.True(package.HasBatteryUpdate);
                    var latest = package[FirmwareType.Battery].First();
                    Assert.Equal("1.2.0", latest.SWVersion);
                    battery.Revision = 0x0302;
                    // With software 1 an update is offered; after Revision moves the battery to
                    // software 2, the same query offers none, so the comparison is made against
                    // the battery's current version.
                    Assert.False((await firmwareService.GetLatestFirmwareVersion(battery.ArticleNumber, FirmwareType.Battery, battery.HWVersion.ToString(), battery.SWVersion.ToString())).HasBatteryUpdate);

                    using (new HDQStandIn())
                    using (var service = HDQStandIn.CreateService())
                    {
                        service.Start();
                        RescueToolServiceTests.Receive<BatteryData>(service);
                        service.Pause();
                        // Waiting for IsWorkerPaused, not just calling Pause, keeps the polling
                        // worker off the port while the bootloader command is sent.
                        while (!service.IsWorkerPaused)
                        {
                            Thread.Sleep(30);
                        }
                        var comPort = service.GetComPort();
                        Assert.Equal((short)2, service.SendCommand(new SetBatteryBootloaderStateCommand()));
                        // Closing the HDQ interface frees the serial port that BootloaderService
                        // opens next on comPort.
                        service.CloseHDQInterface();

                        string path;
                        using (var firmware = await firmwareService.PrepareFirmwareForUpload(latest))
                        using (var bootloader = new BootloaderService(comPort))
                        {
                            path = firmware.Path;
                            Assert.Equal(webApi.Data.Files["firmware-2.bin"], File.ReadAllBytes(path));
                            Assert.Equal(AppCtrl_Ret_e.APPCTRL_RET_OK, bootloader.StartBootloader());
                            var upload = bootloader.Upload(path);
                            var progress = 0;
                            // Polls the progress every 5 ms until it reports 100 or the upload
                            // task ends, whichever comes first. The checks after the loop then
                            // require both an OK result and a progress of 100.
                            while (progress < 100 && !upload.IsCompleted)
                            {
                                progress = bootloader.GetProgress();
                                await Task.Delay(5);
                            }
                            Assert.Equal(FlashDll_Ret_e.FLASHDLL_RET_OK, await upload);
                            Assert.Equal(100, bootloader.GetProgress());
                            Assert.Equal(FlashDll_Ret_e.FLASHDLL_RET_OK, bootloader.StartApplication());
                        }
                        // Disposing the prepared firmware deletes its temporary file.
                        Assert.False(File.Exists(path));
                        service.Resume();
                    }
                }
            }
        }
    }
}
