/*
 * Opens one native serial UART handle in the constructor with fixed settings, and routes
 * bootloader start, firmware upload, application start and progress queries through it. Every
 * method shares that handle, and Dispose frees it, so no call should follow Dispose. Upload runs
 * the native upload call on a thread-pool task, which leaves the caller free to poll GetProgress
 * while it runs.
 */
using System;
using System.Threading.Tasks;
using Branelia.DiagnosticTool.Bootloader.Enums;
using Interop;

namespace Branelia.DiagnosticTool.Bootloader;

public class BootloaderService : IDisposable
{
    private readonly IntPtr _serialUartHandle;
    
    public BootloaderService(string comPort)
    {
        const ushort resetPin = 300;
        const uint baudrate = 9600; 
        // Prefixing \\.\ gives the Win32 device path form, so COM3 becomes \\.\COM3.
        _serialUartHandle = NativeMethods.SerialUart_allocHandle("\\\\.\\" + comPort, resetPin,
            baudrate, NativeMethods.Handshake.RtsCts, NativeMethods.ReadMode.Blocking,
            NativeMethods.WriteMode.Normal, NativeMethods.Parity.None,
            NativeMethods.LogLevel.Debug);
    }

    public AppCtrl_Ret_e StartBootloader()
    {
        return NativeMethods.AppCtrl_startBootloader(_serialUartHandle, 0);
    }
    
    public Task<FlashDll_Ret_e> Upload(string fileName)
    {
        return Task.Run(() => NativeMethods.FlashDll_upload(_serialUartHandle, fileName));
    }
    
    public FlashDll_Ret_e StartApplication()
    {
        const uint timeout = 5000;
        return NativeMethods.FlashDll_power(_serialUartHandle, NativeMethods.PowerAction.Application, timeout);
    }

    public byte GetProgress()
    {
        return NativeMethods.FlashDll_getProgress(_serialUartHandle);
    }
    
    public void Dispose()
    {
        NativeMethods.SerialUart_freeHandle(_serialUartHandle);
    }
}
