/*
 * Pressure-only rescuetool model; PressureSnapShot's constructor copies its PressureSensor value
 * into a standalone, timestamped record.
 */
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.ToolModels;

namespace Branelia.DiagnosticTool.HIP.HDQModels
{
    [HDQTool("rescuetool")]
    public class PressureData : IToolModel
    {
        [HDQParameter("ActualPressure")]
        public double PressureSensor { get; set; }
    }
}
