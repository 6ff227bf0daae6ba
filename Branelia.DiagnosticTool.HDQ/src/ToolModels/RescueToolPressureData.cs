/*
 * Single-value rescue-tool model binding PressureSensor to the ActualPressure parameter as a
 * double.
 */
using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    [HDQTool("rescuetool")]
    public class RescueToolPressureData : IToolModel
    {
        [HDQParameter("ActualPressure")]
        public double PressureSensor { get; set; }
    }
}
