using System;

namespace Branelia.DiagnosticTool.Bluetooth.Model
{
    /// <summary>
    /// Event arguments for the firmware request.
    /// </summary>
    public class FirmwareEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="FirmwareEventArgs" />.
        /// </summary>
        public FirmwareEventArgs() { }

        /// <summary>
        /// Serial number of the dongle.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Firmware version of the dongle.
        /// </summary>
        public string FirmwareVersion { get; set; }
    }
}
