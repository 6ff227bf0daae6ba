using System;

namespace Branelia.DiagnosticTool.Bluetooth.Model
{
    /// <summary>
    /// Event arguments for message reception.
    /// </summary>
    public class BluetoothMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="BluetoothMessageEventArgs" />.
        /// </summary>
        public BluetoothMessageEventArgs() { }

        /// <summary>
        /// Received message from the dongle.
        /// </summary>
        public Msg Message { get; set; }
    }
}
