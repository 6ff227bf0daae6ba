/*
 * Rescue-tool command carrying a caller-supplied short for the IdleSpeed parameter, fixed at
 * construction by its private setter.
 */
using System;

using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolCommands
{
    [HDQTool("rescuetool")]
    public class SetIdleSpeedCommand : IToolCommand<Int16>
    {
        public SetIdleSpeedCommand(short idleSpeed)
        {
            Value = idleSpeed;
        }

        [HDQParameter("IdleSpeed")]
        public short Value { get; private set; }
    }
}
