/*
 * Event data, derived from EventArgs, carrying one settable integer, Rc.
 */
using System;

namespace Branelia.DiagnosticTool.Bluetooth.BluetoothFirmware.Model
{
    public class BluetoothFirmwareStatusEventArgs : EventArgs
    {
        public int Rc { get; set; }
    }
}
