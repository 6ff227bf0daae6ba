namespace Branelia.DiagnosticTool.HDQ
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Reflection;
    using Extensions;
    using ToolCommands;

    /// <summary>
    /// Finds, once per command type, the request its Value's [HDQParameter] names in the tool its
    /// [HDQTool] names; the descriptor is null when there is none.
    /// </summary>
    public class ToolCommandInfoProvider
    {
        private readonly ToolDefinitionProvider toolDefinitions;
        private readonly ConcurrentDictionary<Type, ToolCommandInfo> infos = new ConcurrentDictionary<Type, ToolCommandInfo>();

        public ToolCommandInfoProvider(ToolDefinitionProvider toolDefinitions)
        {
            this.toolDefinitions = toolDefinitions;
        }

        public ToolCommandInfo GetInfo(Type t)
        {
            return infos.GetOrAdd(t, type =>
            {
                var valueProperty = type.GetProperty(nameof(IToolCommand<int>.Value));
                var parameterName = valueProperty?.GetCustomAttribute<HDQParameterAttribute>()?.ParameterName ?? valueProperty?.Name;
                var descriptor = toolDefinitions.GetTool(type.GetToolName())?.RequestDescriptors
                    .FirstOrDefault(d => string.Equals(d.Name, parameterName, StringComparison.OrdinalIgnoreCase));
                return new ToolCommandInfo(type, descriptor);
            });
        }
    }
}
