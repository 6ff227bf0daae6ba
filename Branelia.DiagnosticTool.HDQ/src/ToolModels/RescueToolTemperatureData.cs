/*
 * Rescue tool temperatures, each property bound to a differently named HDQ parameter.
 */
namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    [HDQTool("rescuetool")]
    public class RescueToolTemperatureData : IToolModel
    {
        [HDQParameter("TOil")]
        public double OilTemperature { get; set; }

        [HDQParameter("TBridge")]
        public double BridgeTemperature { get; set; }

        [HDQParameter("TMotor")]
        public double MotoreTemperature { get; set; }
    }
}
