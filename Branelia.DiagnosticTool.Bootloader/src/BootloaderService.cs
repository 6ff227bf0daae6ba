using System;
using System.Threading.Tasks;
using Branelia.DiagnosticTool.Bootloader.Enums;
using Interop;

namespace Branelia.DiagnosticTool.Bootloader;

public class BootloaderService : IDisposable
{
    private readonly IntPtr _bootloaderService;
    
    public BootloaderService(string comPort)
    {
        const ushort resetPin = 300;
        const uint baudrate = 9600; 
        _bootloaderService = NativeMethods.SerialUart_allocHandle("\\\\.\\" + comPort, resetPin,
            baudrate, NativeMethods.Handshake.RtsCts, NativeMethods.ReadMode.Blocking,
            NativeMethods.WriteMode.Normal, NativeMethods.Parity.None,
            NativeMethods.LogLevel.Debug);
    }

    public AppCtrl_Ret_e StartBootloader()
    {
        var result = NativeMethods.AppCtrl_startBootloader(_bootloaderService, 0);
        return result;
    }
    
    public Task<FlashDll_Ret_e> Upload(string fileName)
    {
        var result = Task.Run(() => NativeMethods.FlashDll_upload(_bootloaderService, fileName));
        return result;
    }
    
    public FlashDll_Ret_e StartApplication()
    {
        const uint timeout = 5000;
        var result = NativeMethods.FlashDll_power(_bootloaderService, NativeMethods.PowerAction.Application, timeout);
        return result;
    }

    public byte GetProgress()
    {
        var result = NativeMethods.FlashDll_getProgress(_bootloaderService);
        return result;
    }
    
    public void Dispose()
    {
        NativeMethods.SerialUart_freeHandle(_bootloaderService);
    }
}
