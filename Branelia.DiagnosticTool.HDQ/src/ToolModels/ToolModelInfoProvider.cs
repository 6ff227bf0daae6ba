namespace Branelia.DiagnosticTool.HDQ
{
    using System;
    using System.Collections.Concurrent;
    using System.Reflection;
    using Extensions;
    using ToolModels;

    /// <summary>
    /// Builds, once per model type, the mapping of its properties to the requests of the tool its
    /// [HDQTool] names.
    /// </summary>
    public class ToolModelInfoProvider
    {
        private readonly ToolDefinitionProvider toolDefinitions;
        private readonly ConcurrentDictionary<Type, ToolModelInfo> infos = new ConcurrentDictionary<Type, ToolModelInfo>();

        public ToolModelInfoProvider(ToolDefinitionProvider toolDefinitions)
        {
            this.toolDefinitions = toolDefinitions;
        }

        /// <summary>
        /// Null when the type has no [HDQTool] or its tool is not defined.
        /// </summary>
        public ToolModelInfo GetInfo(Type t)
        {
            return infos.GetOrAdd(t, type =>
            {
                var tool = toolDefinitions.GetTool(type.GetToolName());
                return tool == null ? null
                    : new ToolModelInfo(type, tool, type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance));
            });
        }
    }
}
