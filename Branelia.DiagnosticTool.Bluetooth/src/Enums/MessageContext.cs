/*
 * Names two contexts at 50001 and 50002, while Unknown holds the zero default.
 */
namespace Branelia.DiagnosticTool.Bluetooth.Enums
{
    public enum MessageContext
    {
        Unknown = 0,

        GetCredentials = 50001,
        GetUpdatedConfigurationKey = 50002,
    }
}
