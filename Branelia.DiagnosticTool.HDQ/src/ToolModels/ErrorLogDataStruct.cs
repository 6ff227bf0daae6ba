/*
 * Fixed-layout error log record: each property states its byte offset and width, packed back to
 * back from 0 up to 52, so GetFootprint returns 52.
 */
using System;

using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    public class ErrorLogDataStruct : IToolData
    {
        /// <summary>
        /// Status and Stage are 16-bit fields at offsets 0 and 2; every later field is 32-bit,
        /// signed for TMotor, TBridge, TOil and TBattery and unsigned for the others.
        /// </summary>
        [HDQStructuredData(0, 2)]
        public ushort Status { get; set; }
        [HDQStructuredData(2, 2)]
        public ushort Stage { get; set; }
        [HDQStructuredData(4, 4)]
        public Int32 TMotor { get; set; }
        [HDQStructuredData(8, 4)]
        public Int32 TBridge { get; set; }
        [HDQStructuredData(12, 4)]
        public Int32 TOil { get; set; }
        [HDQStructuredData(16, 4)]
        public UInt32 PressureOil { get; set; }
        [HDQStructuredData(20, 4)]
        public UInt32 VoltageBattery { get; set; }
        [HDQStructuredData(24, 4)]
        public UInt32 RPM { get; set; }
        [HDQStructuredData(28, 4)]
        public UInt32 FilteredTorque { get; set; }
        [HDQStructuredData(32, 4)]
        public UInt32 BatteryCurrent { get; set; }
        [HDQStructuredData(36, 4)]
        public UInt32 Timestamp { get; set; }
        [HDQStructuredData(40, 4)]
        public UInt32 MotorCurrent { get; set; }
        [HDQStructuredData(44, 4)]
        public Int32 TBattery { get; set; }
        /// <summary>
        /// Index occupies bytes 48 to 51; a field added after it would start at 52 and raise the
        /// footprint by its width.
        /// </summary>
        [HDQStructuredData(48, 4)]
        public UInt32 Index { get; set; }
    }
}
