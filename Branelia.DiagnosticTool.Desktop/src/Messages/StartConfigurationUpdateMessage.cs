using Branelia.DiagnosticTool.Api.Interface;

namespace Branelia.DiagnosticTool.Desktop.Messages
{
    /// <summary>
    /// Starts writing a configuration (as the web API exports it) to the connected dongle.
    /// </summary>
    public class StartConfigurationUpdateMessage
    {
        public ConfigurationJsonExportDto CurrentConfigurationDefinition { get; set; }
    }
}
