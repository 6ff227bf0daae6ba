/*
 * Empty class without members; only its type carries meaning.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticStopTimerMessage
    {
    }
}
