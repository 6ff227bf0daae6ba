/*
 * Holds a double Max fixed at construction; any value, including zero or negative, is accepted.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticStartProgressMessage
    {
        public DiagnosticStartProgressMessage(double max)
        {
            Max = max;
        }

        public double Max { get; private set; }
    }
}
