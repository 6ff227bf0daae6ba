/*
 * Carries a single pass/fail boolean, set once in the constructor and read-only afterwards.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticPassOrFailMessage
    {
        public DiagnosticPassOrFailMessage(bool passed)
        {
            Passed = passed;
        }

        public bool Passed { get; private set; }
    }
}
