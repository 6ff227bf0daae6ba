/*
 * Rescue-tool command whose constant Int16 value 300 is bound to the EnableTool parameter.
 */
using System;

using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolCommands  
{
    [HDQTool("rescuetool")]
    public class EnableToolCommand : IToolCommand<Int16>
    {
        [HDQParameter("EnableTool")]
        public short Value => 300;
    }
}
