/*
 * Rescue-tool command carrying a caller-supplied Int16 for the ForceSector parameter; the private
 * setter fixes it at construction.
 */
using System;

using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolCommands
{
    [HDQTool("rescuetool")]
    public class SetForceSectorCommand : IToolCommand<Int16>
    {
        public SetForceSectorCommand(Int16 sectorStage)
        {
            Value = sectorStage;
        }

        [HDQParameter("ForceSector")]
        public Int16 Value { get; private set; }
    }
}
