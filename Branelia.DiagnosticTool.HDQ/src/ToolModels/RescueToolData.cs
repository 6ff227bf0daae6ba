/*
 * Live rescue-tool readings: each property is bound to the parameter named in its attribute, or to
 * its own name where none is given. Current and Voltage are doubles; all the others are integers.
 */
using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    [HDQTool("rescuetool")]
    public class RescueToolData : IToolModel
    {
        [HDQParameter]
        public int Power { get; set; }

        [HDQParameter("ActualMotorSpeed")]
        public int RPM { get; set; }

        [HDQParameter]
        public int Stage { get; set; }

        [HDQParameter("StageSector")]
        public int Sector { get; set; }

        [HDQParameter("Derating")]
        public int PerformanceLevel { get; set; }

        [HDQParameter]
        public int PressureLimit { get; set; }

        [HDQParameter("BatteryCurrent")]
        public double Current { get; set; }

        [HDQParameter("BatteryVoltage")]
        public double Voltage { get; set; }

        [HDQParameter("ToolState")]
        public int SystemStatus { get; set; }

        /// <summary>
        /// Status is the same parameter that RescueToolCharacteristics maps to HasPressureSensor.
        /// </summary>
        [HDQParameter("Status")]
        public short HandleLight { get; set; }
    }
}
