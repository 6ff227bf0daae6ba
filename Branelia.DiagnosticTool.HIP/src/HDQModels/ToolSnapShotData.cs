/*
 * Gathers a whole rescuetool reading into one model: stage and sector, electrical, thermal,
 * hydraulic and motor values, plus the tool state. Several properties carry a different name in
 * their HDQParameter tag, such as Sector for StageSector and PerformanceLevel for Derating, so the
 * property name alone does not show which tool parameter it holds. SnapShot pairs this model with
 * battery data, and ToolState lets it be handled through IToolStateModel.
 */
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.HIP.ScriptModels;
using System.Linq;

namespace Branelia.DiagnosticTool.HIP.HDQModels
{
    [HDQTool("rescuetool")]
    public class ToolSnapShotData : IToolModel, IToolStateModel
    {
        //Note: The members of this model are expected to be a subset of the parameters that are intended to be fetched from the tool simultaneously
        [HDQParameter("Stage")]
        public int Stage { get; set; }
        [HDQParameter("StageSector")]
        public int Sector { get; set; }
        [HDQParameter("BatteryCurrent")]
        public double Current { get; set; }
        [HDQParameter("BatteryVoltage")]
        public double Voltage { get; set; }
        /// <summary>
        /// Same TOil tag as the OilTemperature in TemperatureData.
        /// </summary>
        [HDQParameter("TOil")]
        public double OilTemperature { get; set; }
        [HDQParameter("TMotor")]
        public double MotorTemperature { get; set; }
        [HDQParameter("TBridge")]
        public double BridgeTemperature { get; set; }
        [HDQParameter("ActualPressure")]
        public double Pressure { get; set; }
        [HDQParameter("ActualMotorSpeed")]
        public int RPM { get; set; }
        [HDQParameter("TorqFiltered")]
        public int Torque { get; set; }
        [HDQParameter]
        public int Power { get; set; }
        [HDQParameter("Derating")]
        public int PerformanceLevel { get; set; }
        [HDQParameter]
        public int ToolState { get; set; }
    }
}
