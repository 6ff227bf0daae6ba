/*
 * Maps one row of the "DiagnosticToolLogs" table: a single tool log record with its error status,
 * stage, temperatures, pressure, battery voltage, speed, filtered torque, currents, a TimeStamp
 * and an Index, keyed by Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities {
    [Table("DiagnosticToolLogs")]
    public class DiagnosticToolLog : IBaseEntity {
        [Key]
        public int Id { get; set; }
        public string ArticleNumber { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>
        /// Defaults to No_Error, the enum's zero value, when never assigned.
        /// </summary>
        public ToolErrorType Status { get; set; }
        public int Stage { get; set; }
        public int TemperatureMotor_kC { get; set; }
        public int TemperatureBridge_kC { get; set; }
        public int TemperatureOil_kC { get; set; }
        public long PressureOil_kC { get; set; }
        public long VoltageBattery_kV { get; set; }
        public long Speed_krpm { get; set; }
        public long FilteredTorque_Nm { get; set; }
        public long BatteryCurrent_A { get; set; }
        public DateTime SavedDate { get; set; } = DateTime.UtcNow;
        public long TimeStamp { get; set; }
        public long MotorCurrent_kA { get; set; }
        public int TemperatureBattery_kC { get; set; }
        public long Index { get; set; }
        /// <summary>
        /// Null until set; SavedDate, by contrast, is filled with the UTC time at construction.
        /// </summary>
        public DateTime? SentDate { get; set; }
    }
}
