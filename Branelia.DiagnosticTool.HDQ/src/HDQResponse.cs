namespace Branelia.DiagnosticTool.HDQ
{
    using Extensions;

    /// <summary>
    /// A frame read back from the adapter: [type, code, data..., CRC], extended frames with the
    /// DLE ETX footer after the CRC.
    /// </summary>
    public class HDQResponse
    {
        public HDQResponse(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }

        public int BytesReceived { get; set; }

        public bool IsCRCValid { get; private set; }

        /// <summary>
        /// Checks the lead byte, the footer of an extended frame and the CRC, and sets IsCRCValid.
        /// </summary>
        public HDQResponseStatus Validate(bool extended)
        {
            IsCRCValid = false;
            var crcIndex = Data.Length - (extended ? 3 : 1);
            if (crcIndex < 2 || (Data[0] != 0x55 && Data[0] != 0xAA)
                || (extended && (Data[crcIndex + 1] != ByteExtensions.DLE || Data[crcIndex + 2] != ByteExtensions.ETX)))
            {
                return HDQResponseStatus.InvalidSync;
            }
            if (Data.CRC(crcIndex) != Data[crcIndex])
            {
                return HDQResponseStatus.InvalidCRC;
            }
            IsCRCValid = true;
            return HDQResponseStatus.OK;
        }
    }
}
