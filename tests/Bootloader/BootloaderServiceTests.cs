/*
 * Runs BootloaderService on port COM7 in two ways: flashing a 64 KiB zero-filled temporary file
 * while polling progress the way a page would, and uploading a file that does not exist.
 */
using System.IO;
using System.Threading.Tasks;
using Branelia.DiagnosticTool.Bootloader;
using Branelia.DiagnosticTool.Bootloader.Enums;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Bootloader
{
    public class BootloaderServiceTests
    {
        [Fact]
        public async Task FlashesAFirmwareFileAsTheBatteryPageDoes()
        {
            var firmware = Path.GetTempFileName();
            File.WriteAllBytes(firmware, new byte[64 * 1024]);
            try
            {
                using (var bootloader = new BootloaderService("COM7"))
                {
                    Assert.Equal(AppCtrl_Ret_e.APPCTRL_RET_OK, bootloader.StartBootloader());
                    var upload = bootloader.Upload(firmware);
                    var progress = 0;
                    // Loops until the upload task is done and progress has reached 100, so the
                    // final 100 is read too; every reading must lie between 0 and 100.
                    while (!upload.IsCompleted || progress < 100)
                    {
                        progress = bootloader.GetProgress();
                        Assert.InRange(progress, 0, 100);
                        await Task.Delay(5);
                    }
                    Assert.Equal(FlashDll_Ret_e.FLASHDLL_RET_OK, await upload);
                    Assert.Equal(FlashDll_Ret_e.FLASHDLL_RET_OK, bootloader.StartApplication());
                }
            }
            finally
            {
                // Deleted in finally so a failed assertion does not leave the file behind.
                File.Delete(firmware);
            }
        }

        [Fact]
        public async Task UploadOfAMissingFileReportsFileNotFound()
        {
            using (var bootloader = new BootloaderService("COM7"))
            {
                // A random name in the temp folder that is never created.
                var missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Assert.Equal(FlashDll_Ret_e.FLASHDLL_RET_ERR_FILE_NOT_FOUND, await bootloader.Upload(missing));
            }
        }
    }
}
