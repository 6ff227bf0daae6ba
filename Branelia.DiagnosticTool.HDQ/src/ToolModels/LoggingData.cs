/*
 * Rescue-tool logging model: RescueToolLoggingData binds article and serial numbers plus the
 * LoggingData parameter, whose value is the fixed-layout LoggingDataStruct. That struct packs 320
 * bytes of counters, times, top values and three RangeLog arrays, each RangeLog being two 32-bit
 * values in 8 bytes.
 */
using System;

using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    [HDQTool("rescuetool")]
    public class RescueToolLoggingData : IToolModel
    {
        [HDQParameter]
        public string ArticleNumber { get; set; }

        [HDQParameter]
        public string SerialNumber { get; set; }

        [HDQParameter("LoggingData")]
        public LoggingDataStruct Data { get; set; }
    }

    public class LoggingDataStruct : IToolData
    {
        /// <summary>
        /// Entry counts of the three RangeLog arrays; each array's width is its count times 8, the
        /// RangeLog size.
        /// </summary>
        private const int OLD_POWER_LOG_COUNT = 8;
        private const int LOGGING_POWER_RANGE_COUNT = 11;
        private const int LOGGING_PRESSURE_RANGE_COUNT = 11;

        [HDQStructuredData(0, 4)]
        public UInt32 SwitchToHighSpeedCount { get; set; }

        [HDQStructuredData(4, 4)]
        public UInt32 TimeSpeedLow { get; set; }

        [HDQStructuredData(8, 4)]
        public UInt32 TimeSpeedHigh { get; set; }

        [HDQStructuredData(12, 2)]
        public UInt16 TemperatureMotorDerateCount { get; set; }

        [HDQStructuredData(14, 2)]
        public UInt16 TemperatureBridgeDerateCount { get; set; }

        [HDQStructuredData(16, 2)]
        public UInt16 TemperatureOilDerateCount { get; set; }

        [HDQStructuredData(18, 2)]
        public UInt16 TemperatureMotorShutdownCount { get; set; }

        /// <summary>
        /// 8 entries times 8 bytes is 64 bytes, covering offsets 20 to 83, so the next field starts
        /// at 84.
        /// </summary>
        [HDQStructuredData(20, OLD_POWER_LOG_COUNT * 8)]
        public RangeLog[] OldPowerLog { get; set; }

        [HDQStructuredData(84, 4)]
        public UInt32 PressureTop_kbar { get; set; }

        [HDQStructuredData(88, 4)]
        public UInt32 VoltageBatteryTop_kV { get; set; }

        [HDQStructuredData(92, 4)]
        public UInt32 TemperatureMotorTop_kC { get; set; }

        [HDQStructuredData(96, 4)]
        public UInt32 TemperatureBridgeTop_kC { get; set; }

        [HDQStructuredData(100, 4)]
        public UInt32 TemperatureOilTop_kC { get; set; }

        [HDQStructuredData(104, 4)]
        public UInt32 TimeSpeedIdle { get; set; }

        [HDQStructuredData(108, 4)]
        public UInt32 TimeStage1 { get; set; }

        [HDQStructuredData(112, 4)]
        public UInt32 TimeStage2 { get; set; }

        [HDQStructuredData(116, 4)]
        public UInt32 TimeStage3 { get; set; }

        [HDQStructuredData(120, 4)]
        public UInt32 TimeStage4 { get; set; }

        [HDQStructuredData(124, 4)]
        public UInt32 TimeStage5 { get; set; }

        [HDQStructuredData(128, 4)]
        public UInt32 TimeHighPressureStageSector1 { get; set; }

        [HDQStructuredData(132, 4)]
        public UInt32 TimeHighPressureStageSector2 { get; set; }

        [HDQStructuredData(136, 4)]
        public UInt32 TimeHighPressureStageSector3 { get; set; }

        /// <summary>
        /// 11 times 8 is 88 bytes from 140, ending at 227; PressureLog then starts at 228 and ends
        /// at 315.
        /// </summary>
        [HDQStructuredData(140, LOGGING_POWER_RANGE_COUNT * 8)]
        public RangeLog[] PowerLog { get; set; }

        [HDQStructuredData(228, LOGGING_PRESSURE_RANGE_COUNT * 8)]
        public RangeLog[] PressureLog { get; set; }

        /// <summary>
        /// The last two 16-bit fields end at offset 320, which is the struct's footprint.
        /// </summary>
        [HDQStructuredData(316, 2)]
        public UInt16 SwitchOnCount { get; set; }

        [HDQStructuredData(318, 2)]
        public UInt16 Spare { get; set; }
    }

    /// <summary>
    /// Two 32-bit fields, 8 bytes in all, which is the multiplier used for the array widths above.
    /// </summary>
    public class RangeLog : IToolData
    {
        [HDQStructuredData(0, 4)]
        public UInt32 RunningTime { get; set; }
        [HDQStructuredData(4, 4)]
        public UInt32 Count { get; set; }
    }
}
