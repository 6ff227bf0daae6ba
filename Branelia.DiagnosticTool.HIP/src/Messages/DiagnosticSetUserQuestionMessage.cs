/*
 * Wraps a question string given to the constructor; Question remains publicly settable afterwards.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticSetUserQuestionMessage
    {
        public DiagnosticSetUserQuestionMessage(string question)
        {
            Question = question;
        }

        public string Question { get; set; }
    }
}
