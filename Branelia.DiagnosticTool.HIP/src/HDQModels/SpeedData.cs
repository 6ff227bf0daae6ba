/*
 * Rescuetool motor speed, tagged ActualMotorSpeed, with the tool state code; the ToolState
 * property satisfies IToolStateModel, as ToolSnapShotData does.
 */
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.HIP.ScriptModels;

namespace Branelia.DiagnosticTool.HIP.HDQModels
{
    [HDQTool("rescuetool")]
    public class SpeedData : IToolModel, IToolStateModel
    {
        [HDQParameter("ActualMotorSpeed")]
        public int RPM { get; set; }
        [HDQParameter]
        public int ToolState { get; set; }
    }
}
