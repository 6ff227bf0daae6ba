/*
 * Plain holder for two settable integers, Rc and Off, both zero by default.
 */
namespace Branelia.DiagnosticTool.Bluetooth.BluetoothFirmware.Model
{
    public class BluetoothFirmwareStatus
    {
        public int Rc { get; set; }
        public int Off { get; set; }
    }
}
