/*
 * Pairs a command type with a request descriptor; both are set once in the constructor and
 * read-only afterwards.
 */
using System;

using Branelia.DiagnosticTool.HDQ.Attributes;
using Branelia.DiagnosticTool.HDQ.Model;

namespace Branelia.DiagnosticTool.HDQ.ToolCommands
{
    public class ToolCommandInfo
    {
        public ToolCommandInfo(Type type, ToolRequestDescriptor requestDescriptor)
        {
            Type = type;
            RequestDescriptor = requestDescriptor;
        }

        public Type Type { get; private set; }
        public ToolRequestDescriptor RequestDescriptor { get; private set; }
    }
}
