/*
 * Plain settable data holder for one snapshot of readings, tagged with section, inspection
 * reference, stage and sector, with no validation or units enforced.
 */
using System;

namespace Branelia.DiagnosticTool.HIP.Model
{
    public class HIPSnapShotDataModel
    {
        public String SectionReference { get; set; }
        public String InspectionReference { get; set; }
        public int Stage { get; set; }
        public int Sector { get; set; }
        public double Current { get; set; }
        public double Voltage { get; set; }
        public double OilTemperature { get; set; }
        public double MotorTemperature { get; set; }
        public double BridgeTemperature { get; set; }
        public double BatteryTemperature { get; set; }
        public double Pressure { get; set; }
        /// <summary>
        /// These five properties are ints, so fractional values must be rounded or truncated before
        /// they are stored.
        /// </summary>
        public int RPM { get; set; }
        public int Torque { get; set; }
        public int Power { get; set; }
        public int PerformanceLevel { get; set; }
        public int ToolState { get; set; }
    }
}
