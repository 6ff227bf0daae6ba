namespace Branelia.DiagnosticTool.HDQ
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.Json;
    using Model;

    /// <summary>
    /// The tool definitions (request codes, sizes, delays) from ToolDefinitions.json beside this
    /// assembly.
    /// </summary>
    public class ToolDefinitionProvider
    {
        public const string FileName = "ToolDefinitions.json";

        public ToolDefinitionProvider()
            : this(Path.Combine(Path.GetDirectoryName(typeof(ToolDefinitionProvider).Assembly.Location), FileName))
        {
        }

        public ToolDefinitionProvider(string path)
        {
            Tools = JsonSerializer.Deserialize<ToolDefinitionCollection>(File.ReadAllText(path)).Tools;
        }

        public List<ToolDefinition> Tools { get; private set; }

        /// <summary>
        /// Null when no tool has that name (case-insensitive).
        /// </summary>
        public ToolDefinition GetTool(string toolName)
        {
            return Tools.FirstOrDefault(t => string.Equals(t.Name, toolName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
