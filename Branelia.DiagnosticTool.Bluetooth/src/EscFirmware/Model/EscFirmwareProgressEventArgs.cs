/*
 * Event data, derived from EventArgs, carrying two settable integers, Total and Progress.
 */
using System;

namespace Branelia.DiagnosticTool.Bluetooth.EscFirmware.Model
{
    public class EscFirmwareProgressEventArgs : EventArgs
    {
        public int Total { get; set; }
        public int Progress { get; set; }
    }
}
