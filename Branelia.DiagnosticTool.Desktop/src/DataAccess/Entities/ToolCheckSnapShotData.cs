/*
 * Maps "ToolCheckSnapShotDatas" rows: one snapshot of a tool with section and inspection
 * references, stage and sector, current, voltage, temperatures and pressure as doubles, and RPM,
 * torque, power, performance level and state as ints.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities {
    [Table("ToolCheckSnapShotDatas")]
    public class ToolCheckSnapShotData : IBaseEntity {
        [Key]
        public int Id { get; set; }
        public string SectionReference { get; set; }
        public string InspectionReference { get; set; }
        public int Stage { get; set; }
        public int Sector { get; set; }
        public double Current { get; set; }
        public double Voltage { get; set; }
        public double OilTemperature { get; set; }
        public double MotorTemperature { get; set; }
        public double BridgeTemperature { get; set; }
        public double BatteryTemperature { get; set; }
        public double Pressure { get; set; }
        public int RPM { get; set; }
        public int Torque { get; set; }
        public int Power { get; set; }
        public int PerformanceLevel { get; set; }
        public int ToolState { get; set; }

        public int ToolCheckId { get; set; }
        /// <summary>
        /// Linked to its ToolCheckEntry by ToolCheckId; being virtual, this navigation can be
        /// overridden by a lazy-loading proxy where one is configured.
        /// </summary>
        public virtual ToolCheckEntry ToolCheck { get; set; }
    }
}
