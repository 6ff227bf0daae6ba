/*
 * Rescue-tool command whose constant Int16 value 200 is bound to the ResetErrorlog parameter.
 */
using System;

using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolCommands
{
    [HDQTool("rescuetool")]
    public class ResetErrorLogCommand : IToolCommand<Int16>
    {
        [HDQParameter("ResetErrorlog")]
        public short Value => 200;
    }
}
