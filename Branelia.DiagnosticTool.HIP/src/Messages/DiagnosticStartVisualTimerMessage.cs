/*
 * Stores a double Max from the constructor, read-only afterwards, with no validation of its value.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticStartVisualTimerMessage
    {
        public DiagnosticStartVisualTimerMessage(double max)
        {
            Max = max;
        }

        public double Max { get; private set; }
    }
}
