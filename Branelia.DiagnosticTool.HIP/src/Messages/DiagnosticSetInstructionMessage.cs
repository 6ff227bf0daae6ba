/*
 * Holds one instruction string, set only by the constructor; a null argument is stored unchanged.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticSetInstructionMessage
    {
        public DiagnosticSetInstructionMessage(string instruction)
        {
            Instruction = instruction;
        }

        public string Instruction { get; private set; }
    }
}
