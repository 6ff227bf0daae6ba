/*
 * Two message payloads: one pairs a tool name with an IToolModel instance, the other pairs a tool
 * name with a presence flag.
 */
using System;

using Branelia.DiagnosticTool.HDQ.ToolModels;

namespace Branelia.DiagnosticTool.HDQ.Messages
{
    public class ToolDataMessage
    {
        public ToolDataMessage(String toolName, ToolModels.IToolModel toolModel)
        {
            ToolName = toolName;
            Data = toolModel;
        }

        /// <summary>
        /// Unlike the presence message, both properties here stay publicly settable after
        /// construction.
        /// </summary>
        public string ToolName { get; set; }
        public IToolModel Data { get; set; }
    }

    public class ToolPresenceChangedMessage
    {
        public ToolPresenceChangedMessage(string toolName, bool isPresent)
        {
            ToolName = toolName;
            IsPresent = isPresent;
        }

        public string ToolName { get; private set; }
        public bool IsPresent { get; private set; }
    }
}
