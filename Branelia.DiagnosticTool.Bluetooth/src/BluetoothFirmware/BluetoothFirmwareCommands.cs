/*
 * Builds byte frames for firmware image commands. Each frame is an eight-byte header followed by a
 * CBOR-encoded map: operation, flags, a big-endian payload length, a two-byte group, a sequence
 * byte and a command id. The commands with no arguments go through CreateMessage with an empty
 * map. The upload and confirm builders write the same header inline around their own maps. All of
 * them fill the length field through GetInBytes.
 */
using System.Linq;
using System.Collections.Generic;   

namespace Branelia.DiagnosticTool.Bluetooth.BluetoothFirmware
{
    public static class BluetoothFirmwareCommands
    {
        /// <summary>
        /// Operation 0, group 1, command 0; the empty CBOR map is one byte, so the whole frame is
        /// 00 00 00 01 00 01 00 00 A0.
        /// </summary>
        public static byte[] ListImages()
        {
            return CreateMessage(0, 0, 1, 0);
        }

        /// <summary>
        /// Operation 2, group 1, command 5, with an empty map.
        /// </summary>
        public static byte[] EraseImage()
        {
            return CreateMessage(2, 0, 1, 5);
        }

        /// <summary>
        /// Differs from EraseImage only in using group 0 instead of 1.
        /// </summary>
        public static byte[] Reset()
        {
            return CreateMessage(2, 0, 0, 5);
        }

        /// <summary>
        /// The first chunk carries offset 0 and the total image size len; its sequence byte is
        /// fixed at 0 and its command id is 1.
        /// </summary>
        public static byte[] UploadStartImage(byte[] imageChunk, int len)
        {
            byte[] data = PeterO.Cbor.CBORObject.NewMap()
                .Add("data", imageChunk)
                .Add("off", 0)
                .Add("len", len)
                .EncodeToBytes();

            List<byte> returnValue = new() {0x02, 0x00};
            returnValue.AddRange(GetInBytes(data.Length));
            returnValue.Add(0x00);
            returnValue.Add(0x01);
            returnValue.Add(0x00);
            returnValue.Add(0x01);
            returnValue.AddRange(data);

            return returnValue.ToArray();
        }

        /// <summary>
        /// Later chunks leave out len and take their offset and sequence byte from the caller;
        /// group and command match UploadStartImage.
        /// </summary>
        public static byte[] UploadImage(byte[] imageChunk, int off, byte sequence)
        {
            byte[] data = PeterO.Cbor.CBORObject.NewMap()
                .Add("data", imageChunk)
                .Add("off", off)
                .EncodeToBytes();

            List<byte> returnValue = new() {0x02, 0x00};
            returnValue.AddRange(GetInBytes(data.Length));
            returnValue.Add(0x00);
            returnValue.Add(0x01);
            returnValue.Add(sequence);
            returnValue.Add(0x01);
            returnValue.AddRange(data);

            return returnValue.ToArray();
        }

        /// <summary>
        /// Sends the image hash with confirm false under group 1, command 0.
        /// </summary>
        public static byte[] UploadFinishImage(byte[] hash)
        {
            byte[] data = PeterO.Cbor.CBORObject.NewMap()
                .Add("hash", hash)
                .Add("confirm", false)
                .EncodeToBytes();

            List<byte> returnValue = new() {0x02, 0x00};
            returnValue.AddRange(GetInBytes(data.Length));
            returnValue.Add(0x00);
            returnValue.Add(0x01);
            returnValue.Add(0x00);
            returnValue.Add(0x00);
            returnValue.AddRange(data);

            return returnValue.ToArray();
        }

        /// <summary>
        /// Same header as UploadFinishImage, but the map holds only confirm set to true.
        /// </summary>
        public static byte[] ConfirmImage()
        {
            byte[] data = PeterO.Cbor.CBORObject.NewMap()
                .Add("confirm", true)
                .EncodeToBytes();

            List<byte> returnValue = new() {0x02, 0x00};
            returnValue.AddRange(GetInBytes(data.Length));
            returnValue.Add(0x00);
            returnValue.Add(0x01);
            returnValue.Add(0x00);
            returnValue.Add(0x00);
            returnValue.AddRange(data);

            return returnValue.ToArray();
        }

        private static byte[] CreateMessage(byte operation, byte flag, byte groupId, byte commandId)
        {
            byte[] data = PeterO.Cbor.CBORObject.NewMap().EncodeToBytes();

            List<byte> returnValue = new() { operation, flag };
            returnValue.AddRange(GetInBytes(data.Length));
            returnValue.Add(0x00);
            returnValue.Add(groupId);
            returnValue.Add(0x00);
            returnValue.Add(commandId);
            returnValue.AddRange(data);

            return returnValue.ToArray();
        }

        private static byte[] GetInBytes(int length)
        {
            // The cast keeps only the low 16 bits of length; reversing on little-endian hosts puts
            // the high byte first, so 300 (0x012C) becomes 01 2C.
            byte[] lengthInBytes = System.BitConverter.GetBytes((short) length);
            if (System.BitConverter.IsLittleEndian) lengthInBytes =
                (from val in lengthInBytes
                    select val).Reverse().ToArray();
            return lengthInBytes;
        }
    }
}
