/*
 * Two battery models whose properties are bound to parameters by HDQParameter; where the attribute
 * gives no name, ToolModelInfo uses the property name as the parameter name.
 */
using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    [HDQTool("battery")]
    public class BatteryData : IToolModel
    {
        [HDQParameter]
        public double BatteryStatus { get; internal set; }

        [HDQParameter]
        public double Temperature { get; internal set; }

        [HDQParameter]
        public double AbsoluteStateOfCharge { get; internal set; }

        [HDQParameter]
        public double RemainingCapacity { get; internal set; }

        [HDQParameter]
        public double CycleCount { get; internal set; }

        [HDQParameter]
        public int StateOfHealth { get; internal set; }
    }

    [HDQTool("battery")]
    public class BatteryCharacteristics : IToolModel
    {
        /// <summary>
        /// ArticleNumber reads the DeviceName parameter, and Revision below reads
        /// SpecificationInfo.
        /// </summary>
        [HDQParameter("DeviceName")]
        public string ArticleNumber { get; set; }

        [HDQParameter]
        public string SerialNumber { get; set; }

        [HDQParameter]
        public double DesignCapacity { get; set; }

        [HDQParameter("SpecificationInfo")]
        public double Revision { get; set; }

        /// <summary>
        /// Revision is truncated to int and split by bytes: the low byte is SWVersion, the next
        /// byte HWVersion; 0x0312 (786) gives SW 0x12 = 18 and HW 3.
        /// </summary>
        public int SWVersion => (int)Revision & 0xFF;
        public int HWVersion => ((int)Revision >> 8) & 0xFF;
    }
}
