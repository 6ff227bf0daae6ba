/*
 * Declares the P/Invoke entry points of three native libraries: serial UART handle allocation and
 * release, flash operations (init, upload, power and progress) and application control. Every
 * import uses the Cdecl convention. Every import except SerialUart_allocHandle takes as ctx the
 * pointer that SerialUart_allocHandle returns, so a handle must be allocated before any other call
 * and freed after the last one. The nested enums are marshaled as their integer values.
 */
using System;
using System.Runtime.InteropServices;
using Branelia.DiagnosticTool.Bootloader.Enums;

namespace Interop
{
	internal class NativeMethods
	{
		/// <summary>
		/// Each enum here crosses the native boundary as its underlying int, so a member's number
		/// is what the library receives, for example Debug = 2. Renumbering a member changes what
		/// the call sends.
		/// </summary>
		internal enum LogLevel
		{
			None = 0,
			Info = 1,
			Debug = 2
		}

		internal enum WriteMode
		{
			Normal = 0,
			Fast = 1,
			Buffered = 2
		}

		internal enum ReadMode
		{
			Blocking = 0,
			NonBlocking = 1,
			Timed = 2
		}

		internal enum Parity
		{
			None = 0,
			Even = 1
		}

		internal enum Handshake
		{
			None = 0,
			RtsCts = 1
		}

		internal enum PowerAction
		{
			Idle = 0,
			Application = 1,
			Bootloader = 2,
			Reset = 3
		}

		[DllImport("FlashFsm.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FlashDll_init")]
		internal static extern FlashDll_Ret_e FlashDll_init(IntPtr ctx, uint timeout_ms);

		[DllImport("FlashFsm.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FlashDll_deinit")]
		internal static extern FlashDll_Ret_e FlashDll_deinit(IntPtr ctx);

		[DllImport("FlashFsm.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FlashDll_upload")]
		internal static extern FlashDll_Ret_e FlashDll_upload(IntPtr ctx, string path_firmware_hex);

		[DllImport("FlashFsm.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FlashDll_power")]
		internal static extern FlashDll_Ret_e FlashDll_power(IntPtr ctx, PowerAction behaviour, uint timeout_ms);

		[DllImport("FlashFsm.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FlashDll_getProgress")]
		internal static extern byte FlashDll_getProgress(IntPtr ctx);

		[DllImport("AppCtrl.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AppCtrl_startBootloader")]
		internal static extern AppCtrl_Ret_e AppCtrl_startBootloader(IntPtr ctx, uint timeout_ms);

		[DllImport("AppCtrl.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AppCtrl_startApplication")]
		internal static extern AppCtrl_Ret_e AppCtrl_startApplication(IntPtr ctx, uint timeout_ms);

		[DllImport("SerialUart.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SerialUart_allocHandle")]
		internal static extern IntPtr SerialUart_allocHandle(string port, ushort resetPin, uint baudrate, Handshake handshake, ReadMode readMode, WriteMode writeMode, Parity parity, LogLevel logLevel);

		[DllImport("SerialUart.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SerialUart_freeHandle")]
		internal static extern void SerialUart_freeHandle(IntPtr ctx);
	}
}
