/*
 * Empty type with no payload, so only its type distinguishes it.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticHideUserInputMessage
    {
    }
}
