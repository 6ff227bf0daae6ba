using System.Runtime.Serialization;

namespace Branelia.DiagnosticTool.Bluetooth.Model
{
    [DataContract]
    public class Credentials
    {
        public string ArticleNumber { get; set; }
        public string SerialNumber { get; set; }
        public string EscSerialNumber { get; set; }
        public string Model { get; set; }
        public string SystemModel { get; set; }
        public string SoftwareRevision { get; set; }
        public string FirmwareRevision { get; set; }
        public string FirmwareBoard { get; set; }
        public string RevisionNumber { get; set; }
        public string HardwareRevision { get; set; }
        public string FirmwareVersion { get; set; }
        public uint? DeviceId { get; set; }
        public string ConfigurationType { get; set; }
        public string FirmwareDescription { get; set; }
    }

}
