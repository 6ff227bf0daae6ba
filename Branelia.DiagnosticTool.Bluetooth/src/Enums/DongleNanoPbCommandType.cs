/*
 * Its only named member is OperationalStatus, explicitly numbered 2, so zero has no name.
 */
namespace Branelia.DiagnosticTool.Bluetooth.Enums
{
    public enum DongleNanoPbCommandType
    {
        OperationalStatus = 2,
    }
}
