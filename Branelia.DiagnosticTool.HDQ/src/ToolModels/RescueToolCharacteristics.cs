/*
 * Rescue-tool identity model with four string parameters matched by property name, plus
 * HasPressureSensor read from the Status parameter as a short.
 */
using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    [HDQTool("rescuetool")]
    public class RescueToolCharacteristics : IToolModel
    {
        [HDQParameter]
        public string ArticleNumber { get; set; }

        [HDQParameter]
        public string SerialNumber { get; set; }

        [HDQParameter]
        public string Revision { get; set; }

        [HDQParameter]
        public string SoftwareVersion { get; set; }

        [HDQParameter("Status")]
        public short HasPressureSensor { get; set; }
    }
}
