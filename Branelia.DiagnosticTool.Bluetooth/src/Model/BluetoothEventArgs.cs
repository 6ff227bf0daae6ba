using System;

namespace Branelia.DiagnosticTool.Bluetooth.Model
{
    /// <summary>
    /// Event arguments for device connection.
    /// </summary>
    public class BluetoothEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="BluetoothEventArgs" />.
        /// </summary>
        public BluetoothEventArgs() { }

        /// <summary>
        /// Determine whether the bluetooth is connected or not.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// BlueTooth device name for showing in the UI.
        /// </summary>
        public string DeviceName { get; set; }
        public string? MacAddress { get; set; }

        /// <summary>
        /// Bluetooth address to send messages.
        /// </summary>
        public ulong BluetoothAddress { get; set; }
        public bool IsPaired { get; set; }
    }
}
