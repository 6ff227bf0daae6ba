/*
 * Declares which battery values the HDQ tool service reads into one logging model, binding each
 * property to a tool parameter, with the HDQParameter argument naming the parameter where it
 * differs from the property. Errorcounter is filled by deserializing a fixed binary layout into
 * BatteryErrorLogDataStruct.
 */
using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    [HDQTool("battery")]
    public class BatteryLoggingData : IToolModel
    {
        [HDQParameter]
        public int StateOfHealth { get; set; }

        /// <summary>
        /// Number of charge cyles
        /// </summary>
        [HDQParameter]
        public int CycleCount { get; set; }

        [HDQParameter]
        public string SerialNumber { get; set; }

        [HDQParameter("DeviceName")]
        public string Model { get; set; }

        [HDQParameter("SpecificationInfo")]
        public double Revision { get; set; }

        /// <summary>
        /// Splits the whole-number part of Revision into bytes, low byte for software and next byte
        /// for hardware; Revision 513 gives 0x0201, so SWVersion 1 and HWVersion 2.
        /// </summary>
        public int SWVersion => 0xFF & (int)Revision;
        public int HWVersion => 0xFF & ((int)Revision >> 8);

        [HDQParameter]
        public BatteryErrorLogDataStruct Errorcounter { get; set; }
    }

    /// <summary>
    /// Byte layout of the error counters: eight 2-byte counters at offsets 0 to 14, then a 4-byte
    /// counter at 16, 20 bytes in all.
    /// </summary>
    public class BatteryErrorLogDataStruct : IToolData
    {
        [HDQStructuredData(0, 2)]
        public ushort UnderVoltage { get; set; }

        [HDQStructuredData(2, 2)]
        public ushort LoadOvercur { get; set; }

        [HDQStructuredData(4, 2)]
        public ushort ChargeOvercur { get; set; }

        [HDQStructuredData(6, 2)]
        public ushort ShortCircuit { get; set; }

        [HDQStructuredData(8, 2)]
        public ushort OverVoltage { get; set; }

        [HDQStructuredData(10, 2)]
        public ushort FETOvertemp { get; set; }

        [HDQStructuredData(12, 2)]
        public ushort PackOvertemp { get; set; }

        [HDQStructuredData(14, 2)]
        public ushort PackUndertemp { get; set; }

        [HDQStructuredData(16, 4)]
        public uint PreChargeShort { get; set; }
    }
}
