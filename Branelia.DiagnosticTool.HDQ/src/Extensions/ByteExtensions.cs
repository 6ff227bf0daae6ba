namespace Branelia.DiagnosticTool.HDQ.Extensions
{
    using System.Collections.Generic;

    /// <summary>
    /// Helpers for HDQ frames: [type, code, data (MSB first)..., CRC] and, for extended frames,
    /// the same with every DLE in it doubled and a DLE ETX footer.
    /// </summary>
    public static class ByteExtensions
    {
        public const byte DLE = 0x10;
        public const byte ETX = 0x03;

        /// <summary>
        /// Reads len bytes from start as one number, most significant byte first.
        /// </summary>
        public static int ToInt(byte[] data, int start, int len)
        {
            int value = 0;
            for (var i = start; i < start + len; i++)
            {
                value = (value << 8) | data[i];
            }
            return value;
        }

        /// <summary>
        /// Index of the first byte from start (within len) that is not printable ASCII, or -1.
        /// </summary>
        public static int IndexOfFirstNonReadable(this byte[] data, int start, int len)
        {
            for (var i = start; i < start + len && i < data.Length; i++)
            {
                if (data[i] < 0x20 || data[i] > 0x7E)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// CRC-8 (polynomial 0x07, initial 0) over the first count bytes.
        /// </summary>
        public static byte CRC(this byte[] data, int count)
        {
            byte crc = 0;
            for (var i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// Writes the CRC of the bytes before index at index.
        /// </summary>
        public static void SetCRC(this byte[] message, int index)
        {
            message[index] = message.CRC(index);
        }

        /// <summary>
        /// Doubles every DLE, so a DLE followed by ETX can only be the footer.
        /// </summary>
        public static byte[] EscapeBytes(this byte[] message)
        {
            var escaped = new List<byte>(message.Length + 4);
            foreach (var b in message)
            {
                escaped.Add(b);
                if (b == DLE)
                {
                    escaped.Add(DLE);
                }
            }
            return escaped.ToArray();
        }

        /// <summary>
        /// Stamps the DLE ETX footer into the last two bytes.
        /// </summary>
        public static void SetExtendedBytes(this byte[] message)
        {
            message[message.Length - 2] = DLE;
            message[message.Length - 1] = ETX;
        }

        /// <summary>
        /// True when the bytes hold the footer: a DLE that is not doubled, followed by ETX.
        /// </summary>
        public static bool ContainsDLEAndETX(this byte[] data)
        {
            for (var i = 0; i < data.Length - 1; i++)
            {
                if (data[i] == DLE)
                {
                    if (data[i + 1] == ETX)
                    {
                        return true;
                    }
                    i++; // skip the second DLE of a doubled one
                }
            }
            return false;
        }

        /// <summary>
        /// Undoes EscapeBytes up to and including the DLE ETX footer.
        /// </summary>
        public static byte[] UnescapeBytes(this byte[] data, int expectedSize)
        {
            var result = new List<byte>(expectedSize);
            for (var i = 0; i < data.Length; i++)
            {
                result.Add(data[i]);
                if (data[i] == DLE && i + 1 < data.Length)
                {
                    i++;
                    if (data[i] == ETX)
                    {
                        result.Add(ETX);
                        break;
                    }
                }
            }
            return result.ToArray();
        }
    }
}
