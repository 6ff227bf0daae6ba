namespace Branelia.DiagnosticTool.Bluetooth.Model
{
    /// <summary>
    /// Class, containing parameters for connection to the device.
    /// </summary>
    public class Credentials
    {
        /// <summary>
        /// IsEmpty and IsPopulated are not opposites: IsEmpty treats empty strings as missing and
        /// also checks Type, while IsPopulated only rejects null and ignores Type. An instance with
        /// every string set to "" and DeviceId null is empty; with DeviceId set too, it is neither
        /// empty nor populated unless the strings are non-null, so an all-"" instance with a
        /// DeviceId counts as populated.
        /// </summary>
        public Credentials() { }

        /// <summary>
        /// Determines whether this instance is empty or not.
        /// </summary>
        public bool IsEmpty =>
            string.IsNullOrEmpty(this.ArticleNumber)
            && string.IsNullOrEmpty(this.RevisionNumber)
            && string.IsNullOrEmpty(this.SerialNumber)
            && string.IsNullOrEmpty(this.EscSerialNumber)
            && string.IsNullOrEmpty(this.Model)
            && string.IsNullOrEmpty(this.Type)
            && !this.DeviceId.HasValue;

        /// <summary>
        /// Gets a value indicating whether the credentials have been populated.
        /// </summary>
        public bool IsPopulated =>
            this.ArticleNumber != null &&
            this.RevisionNumber != null &&
            this.SerialNumber != null &&
            this.Model != null &&
            this.EscSerialNumber != null &&
            this.DeviceId != null;

        /// <summary>
        /// Gets or sets the article number.
        /// </summary>
        public string ArticleNumber { get; set; }

        /// <summary>
        /// Gets or sets the revision number.
        /// </summary>
        public string RevisionNumber { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the escerial number.
        /// </summary>
        public string EscSerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the device model.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets the device type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        public uint? DeviceId { get; set; }

        public string SystemModel { get; set; }
        public string SoftwareRevision { get; set; }
        public string FirmwareRevision { get; set; }
        public string FirmwareBoard { get; set; }
        public string HardwareRevision { get; set; }
        public string FirmwareVersion { get; set; }
        public string ConfigurationType { get; set; }
        public string FirmwareDescription { get; set; }
    }
}
