/*
 * Rescue-tool command carrying a DateTime for the HipTimestamp parameter; the value and its Kind
 * are stored as passed, without conversion.
 */
using System;

using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolCommands
{
    [HDQTool("rescuetool")]
    public class SetTimestampOfHIPCommand : IToolCommand<DateTime>
    {
        public SetTimestampOfHIPCommand(DateTime value)
        {
            Value = value;
        }

        [HDQParameter("HipTimestamp")]
        public DateTime Value { get; private set; }
    }
}
