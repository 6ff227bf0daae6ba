/*
 * Event data, derived from EventArgs, holding two settable integers: Total and Progress.
 */
using System;

namespace Branelia.DiagnosticTool.Bluetooth.BluetoothFirmware.Model
{
    public class BluetoothFirmwareProgressEventArgs : EventArgs
    {
        public int Total { get; set; }
        public int Progress { get; set; }
    }
}
