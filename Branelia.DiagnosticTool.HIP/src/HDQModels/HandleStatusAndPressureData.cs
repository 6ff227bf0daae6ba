/*
 * Combines the rescuetool state code and the pressure tagged ActualPressure in one model;
 * ToolState stays a raw int, not a HandleStatus.
 */
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.ToolModels;

namespace Branelia.DiagnosticTool.HIP.HDQModels
{
    [HDQTool("rescuetool")]
    public class HandleStatusAndPressureData : IToolModel
    {
        [HDQParameter]
        public int ToolState { get; set; }
        [HDQParameter("ActualPressure")]
        public double PressureSensor { get; set; }
    }
}
