/*
 * Wraps one DiagnosticError value that is assigned in the constructor and exposed through a
 * private-setter property.
 */
using Branelia.DiagnosticTool.HIP.Enums;

namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticSetErrorMessage
    {
        public DiagnosticSetErrorMessage(DiagnosticError error)
        {
            Error = error;
        }

        public DiagnosticError Error { get; private set; }
    }
}
