/*
 * Turns a packed resource stream into plain bytes. Three header bytes are skipped, and an inverted
 * flag byte decides whether the rest is DES-decrypted and whether the outcome is then inflated
 * with Deflate. DecodeCore reuses the two static memory streams for every call, rewinding them
 * each time, so Decode runs it under a shared lock. DecodeSafe falls back to an unlocked
 * DecodeCore call on the same stream if Decode throws. When the stored DES key bytes are all zero,
 * the key is built from the public key token in the executing assembly's full name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;

namespace A
{
    internal class ResourceDecryptor
    {

        /// <summary>
        /// Lock object used by Decode; it serializes use of the shared static streams below.
        /// </summary>
        private static object syncRoot;
        /// <summary>
        /// Int32.MaxValue is a sentinel meaning "size the decryption buffer from the source
        /// length"; any other value is used directly as the capacity.
        /// </summary>
        private static int inflationBufferSize = Int32.MaxValue;
        /// <summary>
        /// Int32.MinValue is a sentinel meaning "size the decompression buffer at twice the input
        /// length"; any other value is used directly as the capacity.
        /// </summary>
        private static int decompressionBufferSize = Int32.MinValue;
        /// <summary>
        /// Holds the decrypted bytes; shared by every call and rewound to position 0 before each
        /// decryption.
        /// </summary>
        private static MemoryStream decryptedStream = null;
        /// <summary>
        /// Holds the inflated bytes; shared by every call and rewound to position 0 before each
        /// decompression.
        /// </summary>
        private static MemoryStream decompressedStream = null;
        private static byte reservedMarker;

        /// <summary>
        /// Creates both shared streams with zero capacity; they grow as DecodeCore writes into
        /// them.
        /// </summary>
        static ResourceDecryptor()
        {
            decryptedStream = new MemoryStream(0);
            decompressedStream = new MemoryStream(0);

            syncRoot = new object();

        }

        /// <summary>
        /// Keeps the text before the first comma of the full name, so "Lib, Culture=neutral" gives
        /// "Lib"; a name without a comma is returned whole.
        /// </summary>
        private static string GetAssemblyShortName(Assembly assembly)
        {
            string fullName = assembly.FullName;
            int commaIndex = fullName.IndexOf(',');
            if (commaIndex >= 0)
            {
                fullName = fullName.Substring(0, commaIndex);
            }
            return fullName;
        }

        /// <summary>
        /// Reads the 16 hex digits after "PublicKeyToken=" in the full name and parses them as one
        /// long. On a little-endian machine BitConverter puts the low byte first, so the reversal
        /// gives the bytes in text order: "0102030405060708" becomes 01 02 03 04 05 06 07 08. That
        /// is 8 bytes, the size of a DES key. Returns null when the marker is absent or the value
        /// is "null".
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                string fullName = assembly.FullName;
                int tokenIndex =
                    fullName.IndexOf("PublicKeyToken=");
                if (tokenIndex < 0)
                {
                    // Alternative way of spelling public key token.
                    tokenIndex =
                        fullName.IndexOf("publickeytoken=");
                }
                if (tokenIndex < 0) return null;

                // Move past text
                tokenIndex += 15;

                // No strong name
                if (fullName[tokenIndex] == 'n' ||
                    fullName[tokenIndex] == 'N') return null;

                String stk =
                    fullName.Substring(tokenIndex, 16);
                long lgt = Int64.Parse(stk, System.Globalization.NumberStyles.HexNumber);
                byte[] res = BitConverter.GetBytes(lgt);

                Array.Reverse(res);

                return res;
            }
            catch
            {
                // Never break decoding.
            }

            // Reached after any exception above, such as fewer than 16 characters after the marker
            // or non-hex text, so callers get null instead of an error.
            return null;
        }

        /// <summary>
        /// Holds syncRoot for the whole DecodeCore run, because the decrypted and decompressed
        /// streams are static and one call would overwrite another's data.
        /// </summary>
        internal static byte[] Decode(Stream stream)
        {
            byte[] res;
            lock (syncRoot)
            {
                res = DecodeCore(97, stream);
            }
            return res;
        }

        /// <summary>
        /// The marker argument is not used. After any exception from Decode, DecodeCore is called
        /// directly on the same stream object, without taking the lock.
        /// </summary>
        internal static byte[] DecodeSafe(long marker,
            Stream stream)
        {
            try
            {
                return Decode(stream);
            }
            catch
            {
                return DecodeCore(97, stream);
            }
        }
        /// <summary>
        /// Expects the input to be a Stream positioned at the start of the header. The layout read
        /// is: 3 skipped bytes, 1 flag byte, and, if encrypted, an 8-byte IV, an 8-byte key and
        /// then ciphertext up to the end of the stream. The marker parameter is not read.
        /// </summary>
        internal static byte[] DecodeCore(long marker, object
            input)
        {
            Stream source = input as Stream;
            Stream current = source;

            MemoryStream result = null;
            int headerIndex;
            // Runs for headerIndex 1, 2 and 3, so exactly three bytes are discarded.
            for (headerIndex = 1;
                headerIndex < 4;
                ++headerIndex)
            {
                // Skip the header bytes.
                int skipped = source.ReadByte();
            }

            // ReadByte returns -1 at end of stream; cast to ushort that is 0xFFFF, and the
            // inversion makes it 0, so neither flag is set.
            ushort flags =
                (ushort) source.ReadByte(); // Get the flags
            // Example: a stored byte 0xF5 is read as 0x00F5 and inverts to 0xFF0A. Both bit 2
            // (encrypted) and bit 8 (compressed) are set, so the data is decrypted and then
            // inflated.
            flags = (ushort) ~flags;
            // Flags are result of XOR with 0xFFFF
            if ((flags & 2) != 0)
            {
                // It is encrypted use DES to decrypt.
                DESCryptoServiceProvider des =
                    new DESCryptoServiceProvider();
                // DES uses an 8-byte block, so the IV is exactly one block taken straight after
                // the flag byte.
                byte[] iv = new byte[8];
                int ivRead =
                    source.Read(iv, 0, 8);
                // Vector:  Read first 8 bytes.
                des.IV = iv;
                byte[] key = new byte[8];
                int keyRead =
                    source.Read(key, 0, 8);
                // Key: Read second 8 bytes.
                bool zeroes = true;
                // Stops at the first non-zero byte; only a key made entirely of zero bytes keeps
                // zeroes true.
                foreach (byte keyByte in key)
                {
                    if (keyByte != 0)
                    {
                        zeroes = false;
                        break;
                    }
                }
                if (zeroes == true)
                {
                    // An empty key means the public key token of this assembly is used.
                    key =
                        GetPublicKeyToken(Assembly.GetExecutingAssembly());
                }

                // The key here is either the 8 stored bytes or the token from GetPublicKeyToken,
                // which is also 8 bytes when present.
                des.Key = key;
                if (decryptedStream == null)
                {
                    // To use original file size for inflation buffer size
                    if (inflationBufferSize == Int32.MaxValue)
                    {
                        decryptedStream.Capacity =
                            (int) source.Length;
                    }
                    else
                    {
                        // Resize inflation buffer based on file audit.
                        decryptedStream.Capacity =
                            inflationBufferSize;
                    }
                }

                // Rewinding makes this call overwrite the shared buffer from its start.
                decryptedStream.Position = 0;

                {
                    // The provider keeps the SymmetricAlgorithm defaults, CBC mode with PKCS7
                    // padding, so the final block carries padding that TransformFinalBlock
                    // removes.
                    ICryptoTransform decryptor =
                        des.CreateDecryptor();
                    {
                        int inputBlockSize =
                            decryptor.InputBlockSize;
                        int outputBlockSize =
                            decryptor.OutputBlockSize;
                        {
                            {
                                byte[] outputBuffer =
                                    new byte[decryptor.OutputBlockSize];
                                {
                                    byte[] inputBuffer =
                                        new byte[decryptor.InputBlockSize];
                                    {
                                        // With encryption, the position here is 3 + 1 + 8 + 8 = 20
                                        // bytes into the source.
                                        int offset =
                                            (int) source.Position;
                                        {
                                            {
                                                int written;
                                                // The loop continues only while a whole block ends
                                                // strictly before the stream end, so the last block
                                                // is always left for TransformFinalBlock. Example:
                                                // for a source length of 44 starting at 20, blocks
                                                // at 20 and 28 are transformed, and the block at 36
                                                // ends exactly at 44 and goes to the final step.
                                                for (;
                                                    offset + inputBlockSize <
                                                    source.Length;
                                                    offset += inputBlockSize)
                                                {
                                                    source.Read(inputBuffer,
                                                        0,
                                                        inputBlockSize);
                                                    // Only the byte count TransformBlock reports is
                                                    // copied, because that count can differ from the
                                                    // input block size.
                                                    written =
                                                        decryptor.TransformBlock(inputBuffer,
                                                            0,
                                                            inputBlockSize,
                                                            outputBuffer, 0);
                                                    decryptedStream.Write(outputBuffer, 0,
                                                        written);
                                                }
                                            }
                                            // Reads what is left of the source, at most one block,
                                            // into the same input buffer.
                                            int lastRead =
                                                source.Read(inputBuffer,
                                                    0,
                                                    (int) source.Length -
                                                    offset);
                                            // Decrypts the last block and strips its padding, so
                                            // finalBlock can be shorter than the ciphertext it
                                            // came from.
                                            byte[] finalBlock =
                                                decryptor.TransformFinalBlock(inputBuffer,
                                                    0, (int) source.Length -
                                                       offset);
                                            decryptedStream.Write(finalBlock, 0,
                                                finalBlock.Length);
                                            // From here on, decompression reads the decrypted
                                            // bytes instead of the raw source.
                                            current = decryptedStream;

                                            // Substitute the decrypted stream.
                                            current.Position = 0;

                                            // Prepare for decompression.
                                            result = decryptedStream;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            {
                {
                    {
                        {
                            // Start standard decompression.
                            if ((flags & 8) != 0)
                            {
                                if (decompressedStream == null)
                                {
                                    if (decompressionBufferSize == Int32.MinValue)
                                    {
                                        // Twice the input length.
                                        decompressedStream.Capacity =
                                            (int) current.Length * 2;
                                    }
                                    else
                                    {
                                        // Resize buffer for decompressed data.
                                        decompressedStream.Capacity =
                                            decompressionBufferSize;
                                    }
                                }

                                // Rewinding makes this call overwrite the shared buffer from its
                                // start.
                                decompressedStream.Position = 0;
                                
                                {
                                    // Reads raw Deflate data from current. That is the decrypted
                                    // stream when the encryption flag was set; otherwise it is the
                                    // source, read from just after the flag byte.
                                    System.IO.Compression.DeflateStream deflate =
                                        new System.IO.Compression.DeflateStream(current,
                                            System.IO.Compression.CompressionMode.Decompress);
                                    // Inflated data is copied in chunks of 1000 bytes.
                                    int maxSize = 1000;
                                    int read;

                                    byte[] data =
                                        new byte[maxSize];
                                    // The loop ends after the first read that returns fewer than
                                    // maxSize bytes, including 0 at the end of the data.
                                    do
                                    {
                                        read =
                                            deflate.Read(data, 0,
                                                maxSize);
                                        if (read > 0)
                                        {
                                            decompressedStream.Write(data, 0,
                                                read);
                                        }
                                    } while (read >=
                                             maxSize);
                                }
                                // Inflated output replaces any decrypted output as the value to
                                // return.
                                result = decompressedStream;
                            }

                            // End standard decompression processing.
                            if (result != null)
                            {
                                // If we re-routed to a memory stream, get the byte array out.
                                return result.ToArray();
                            }
                            else
                            {
                                // Get the rest of the stream, and return.
                                byte[] remainder = new byte[source.Length -
                                                            source.Position];
                                // With neither flag set, the bytes after the three header bytes
                                // and the flag byte are returned unchanged.
                                source.Read(remainder, 0, remainder.Length);
                                return remainder;
                            }
                        }
                    }
                }
            }
        }

    }
}
