/*
 * Two rescue-tool commands that each carry a caller-supplied string, one bound to the SerialNumber
 * parameter and one to ArticleNumber; each fixes its value at construction.
 */
using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolCommands
{
    [HDQTool("rescuetool")]
    public class SetSerialNumberCommand : IToolCommand<string>
    {
        public SetSerialNumberCommand(string value)
        {
            Value = value;
        }

        [HDQParameter("SerialNumber")]
        public string Value { get; private set; }
    }

    /// <summary>
    /// Same shape as the serial-number command; only the parameter name differs.
    /// </summary>
    [HDQTool("rescuetool")]
    public class SetArticleNumberCommand : IToolCommand<string>
    {
        public SetArticleNumberCommand(string value)
        {
            Value = value;
        }

        [HDQParameter("ArticleNumber")]
        public string Value { get; private set; }
    }
}
