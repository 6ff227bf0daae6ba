/*
 * Holds an int Progress from the constructor; the public setter allows reassignment later.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticUpdateProgressMessage
    {
        public DiagnosticUpdateProgressMessage(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; set; }
    }
}
