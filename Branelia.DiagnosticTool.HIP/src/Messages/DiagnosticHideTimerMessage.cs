/*
 * Has no fields or properties; receivers can tell it apart only by type.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticHideTimerMessage
    {
    }
}
