/*
 * Carries one flag, ShowEndValueInput, which stays false unless the constructor is explicitly
 * given true.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticShowUserInputMessage
    {
        public DiagnosticShowUserInputMessage(bool showEndValueInput = false)
        {
            ShowEndValueInput = showEndValueInput;
        }

        public bool ShowEndValueInput { get; set; }
    }
}
