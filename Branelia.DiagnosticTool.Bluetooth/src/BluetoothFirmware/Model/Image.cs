/*
 * Describes one image entry: a byte-array Hash, an integer Slot, a Version string and five flags
 * (Active, Pending, Bootable, Confirmed and Permanent); Hash and Version stay null until assigned.
 */
namespace Branelia.DiagnosticTool.Bluetooth.BluetoothFirmware.Model
{
    public class Image
    {
        public byte[] Hash { get; set; }
        public int Slot { get; set; }
        public bool Active { get; set; }
        public bool Pending { get; set; }
        public string Version { get; set; }
        public bool Bootable { get; set; }
        public bool Confirmed { get; set; }
        public bool Permanent { get; set; }
    }
}
