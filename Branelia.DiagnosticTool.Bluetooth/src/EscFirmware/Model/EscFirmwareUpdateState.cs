/*
 * Byte-sized enumeration that numbers Erasing, Updating, Finalizing and Rebooting 1 to 4, with
 * Unknown at 0.
 */
namespace Branelia.DiagnosticTool.Bluetooth.EscFirmware.Model
{
    public enum EscFirmwareUpdateState : byte
    {
        Unknown = 0,
        Erasing = 1,
        Updating = 2,
        Finalizing = 3,
        Rebooting = 4,
    }
}
