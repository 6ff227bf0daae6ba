/*
 * Model holding the single battery temperature value read over HDQ.
 */
namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    [HDQTool("battery")]
    public class BatteryTemperatureData : IToolModel
    {
        [HDQParameter]
        public double Temperature { get; internal set; }
    }
}
