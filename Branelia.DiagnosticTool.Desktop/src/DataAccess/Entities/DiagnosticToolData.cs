/*
 * Maps one row of the "DiagnosticToolDatas" table: a tool's article and serial numbers plus
 * speed-switch and switch-on counters, accumulated times per speed, stage and pressure sector,
 * derate and shutdown counts and top readings, keyed by Id. Child RangeTypeLog rows point back
 * through their DiagnosticToolDataId, and the RangeTypeLogs list holds them once assigned or
 * loaded. SentDate stays null until something sets it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities {
    [Table("DiagnosticToolDatas")]
    public class DiagnosticToolData : IBaseEntity {
        [Key]
        public int Id { get; set; }
        public string ArticleNumber { get; set; }
        public string SerialNumber { get; set; }
        public bool HasPressureSensor { get; set; }
        public long SwitchToHighSpeedCount { get; set; }
        public long TimeSpeedLow { get; set; }
        public long TimeSpeedHigh { get; set; }
        public int TemperatureMotorDerateCount { get; set; }
        public int TemperatureBridgeDerateCount { get; set; }
        public int TemperatureOilDerateCount { get; set; }
        public int TemperatureMotorShutdownCount { get; set; }
        public long PressureTop_kbar { get; set; }
        public long VoltageBatteryTop_kV { get; set; }
        public long TemperatureMotorTop_kC { get; set; }
        public long TemperatureBridgeTop_kC { get; set; }
        public long TemperatureOilTop_kC { get; set; }
        public long TimeSpeedIdle { get; set; }
        public long TimeStage1 { get; set; }
        public long TimeStage2 { get; set; }
        public long TimeStage3 { get; set; }
        public long TimeStage4 { get; set; }
        public long TimeStage5 { get; set; }
        public long TimeHighPressureStageSector1 { get; set; }
        public long TimeHighPressureStageSector2 { get; set; }
        public long TimeHighPressureStageSector3 { get; set; }
        public int SwitchOnCount { get; set; }
        /// <summary>
        /// The initializer runs when the object is built, so a new instance carries its UTC
        /// creation time; any value assigned afterwards replaces it.
        /// </summary>
        public DateTime SavedDate { get; set; } = DateTime.UtcNow;
        public int Spare { get; set; }
        public IList<RangeTypeLog> RangeTypeLogs { get; set; }
        public DateTime? SentDate { get; set; }
    }
}
