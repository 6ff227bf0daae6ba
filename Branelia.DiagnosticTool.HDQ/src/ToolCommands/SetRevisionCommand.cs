/*
 * Rescue-tool command carrying a string for the Revision parameter, stored once in the constructor
 * exactly as passed.
 */
using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolCommands
{
    [HDQTool("rescuetool")]
    public class SetRevisionCommand : IToolCommand<string>
    {
        public SetRevisionCommand(string value)
        {
            Value = value;
        }

        [HDQParameter("Revision")]
        public string Value { get; private set; }
    }
}
