using System;

namespace Branelia.DiagnosticTool.Bluetooth.Model
{
    public class BluetoothEventArgs : EventArgs
    {
        public string? DeviceName { get; set; }
        public string? MacAddress { get; set; }
        public ulong BluetoothAddress { get; set; }
        public bool IsPaired { get; set; }
        public bool IsConnected { get; set; }
    }

    public class BluetoothMessageEventArgs : EventArgs
    {
        public Msg? Message { get; set; }
    }

    public class FirmwareEventArgs : EventArgs
    {
        public string? SerialNumber { get; set; }
        public string? FirmwareVersion { get; set; }
    }
}
