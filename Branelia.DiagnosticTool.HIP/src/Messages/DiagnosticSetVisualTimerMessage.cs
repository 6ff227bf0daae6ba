/*
 * Holds a long Time value from the constructor, which callers can still reassign through the
 * public setter.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticSetVisualTimerMessage
    {
        public DiagnosticSetVisualTimerMessage(long time)
        {
            Time = time;
        }

        public long Time { get; set; }
    }
}
