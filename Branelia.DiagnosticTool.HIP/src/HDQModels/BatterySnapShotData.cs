/*
 * Battery temperature reading tagged for the battery HDQ tool; SnapShot can carry it.
 */
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.ToolModels;

namespace Branelia.DiagnosticTool.HIP.HDQModels
{
    [HDQTool("battery")]
    public class BatterySnapShotData : IToolModel
    {
        [HDQParameter]
        public double Temperature { get; set; }
    }
}
