/*
 * Carries a HandleStatus value chosen at construction; the private setter keeps it fixed for the
 * object's lifetime.
 */
using Branelia.DiagnosticTool.HIP.Enums;

namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticSetInstructionIconMessage
    {
        public DiagnosticSetInstructionIconMessage(HandleStatus handleStatus)
        {
            HandleStatus = handleStatus;
        }

        public HandleStatus HandleStatus { get; private set; }
    }
}
