/*
 * Event arguments that hold a firmware status report as two settable strings, a version and a
 * remark.
 */
namespace Branelia.DiagnosticTool.Bluetooth.EscFirmware.Model
{
    public class EscFirmwareStatusEventArgs : System.EventArgs
    {
        public EscFirmwareStatusEventArgs() { }

        public string Version { get; set; }

        public string Remark { get; set; }

    }

}
