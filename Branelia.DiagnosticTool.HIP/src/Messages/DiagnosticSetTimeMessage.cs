/*
 * Wraps a long Time passed to the constructor; its public setter allows later changes.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticSetTimeMessage
    {
        public DiagnosticSetTimeMessage(long time)
        {
            Time = time;
        }

        public long Time { get; set; }
    }
}
