/*
 * Rescuetool model holding one integer PressureLimit, tagged HDQParameter without a name argument,
 * unlike the pressure readings.
 */
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.ToolModels;

namespace Branelia.DiagnosticTool.HIP.HDQModels
{
    [HDQTool("rescuetool")]
    public class PressureLimitData : IToolModel
    {
        [HDQParameter]
        public int PressureLimit { get; set; }
    }
}
