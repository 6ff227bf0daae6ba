/*
 * Carries no data at all, so receivers can distinguish it only by type.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticStopVisualTimerMessage
    {
    }
}
