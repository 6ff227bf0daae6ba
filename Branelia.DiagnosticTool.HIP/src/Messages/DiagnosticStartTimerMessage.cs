/*
 * Carries a double Max set once in the constructor; the value is stored without any range check.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticStartTimerMessage
    {
        public DiagnosticStartTimerMessage(double max)
        {
            Max = max;
        }

        public double Max { get; private set; }
    }
}
