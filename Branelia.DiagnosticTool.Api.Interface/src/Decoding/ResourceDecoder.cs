/*
 * Unpacks a byte stream after a four-byte header whose last byte, once bit-complemented, says
 * whether to DES-decrypt the rest, deflate-decompress it, both, or neither. The decrypt step
 * writes into one shared static buffer and the inflate step reads from it, writing into a second
 * shared buffer. Because both buffers are static, callers go through DecodeLocked, which holds
 * SyncRoot. DecodeSafe retries without the lock if the locked call throws. The key can fall back
 * to the executing assembly's public key token, which GetPublicKeyToken parses from the assembly's
 * full name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;
using System.Globalization;
using System.Security.Cryptography;
using System.Reflection.Emit;
using System.Net.Http;
namespace Branelia.DiagnosticTool.Api.Interface.Decoding
{
    internal class ResourceDecoder
    {
        static readonly object SyncRoot;
        static readonly int DecryptBufferCapacity;
        static readonly int InflateBufferCapacity;
        static readonly MemoryStream DecryptBuffer;
        static readonly MemoryStream InflateBuffer;
        static readonly byte Reserved;
        /// <summary>
        /// Both capacity fields are set to sentinels, and both buffers start empty with capacity 0
        /// and grow as Decode writes to them.
        /// </summary>
        static ResourceDecoder () {
            DecryptBuffer = null;
            InflateBuffer = null;
            DecryptBufferCapacity = System.Int32.MaxValue;
            InflateBufferCapacity = System.Int32.MinValue;
            DecryptBuffer = new MemoryStream(0);
            InflateBuffer = new MemoryStream(0);
            SyncRoot = new Object();
        }
        /// <summary>
        /// Takes the full name up to its first comma; a name with no comma is returned whole.
        /// </summary>
        static string GetAssemblySimpleName(Assembly assembly) {
            string name = assembly.FullName;
            int separator = name.IndexOf(',');
            if (separator >= 0) { name = name.Substring(0, separator); }
            return name;
        }
        /// <summary>
        /// Any failure while parsing, such as a name cut short, is swallowed and gives null.
        /// </summary>
        static byte[] GetPublicKeyToken(Assembly assembly) {
            try {
                string name = assembly.FullName;
                int position = name.IndexOf("PublicKeyToken=");
                if (position < 0) { position = name.IndexOf("publickeytoken="); }
                if (position < 0) { return null; }
                // Skips the 15 characters of the label, so the position lands on the first
                // character of the value.
                position += 15;
                // A value starting with n or N is taken as a missing token and gives null;
                // anything else must be 16 hex digits.
                if (name[position] != 'n' && name[position] != 'N') {
                    string hex = name.Substring(position, 16);
                    long token = Int64.Parse(hex, System.Globalization.NumberStyles.HexNumber);
                    byte[] bytes = BitConverter.GetBytes(token);
                    // BitConverter emits machine byte order, so on a little-endian machine
                    // reversing puts the eight bytes back in the order the hex digits were
                    // written.
                    Array.Reverse(bytes);
                    return bytes;
                }
                else { return null; }
            }
            catch { }
            return null;
        }
        internal static byte[] DecodeLocked(Stream stream) {
            byte[] result;
            // Decode uses the static buffers, so the lock keeps two threads from writing into them
            // at once.
            lock (SyncRoot) { result = Decode(97, stream); }
            return result;
        }
        internal static byte[] DecodeSafe(long seed, Stream stream) {
            // On any exception from the locked path it calls Decode again on the same stream,
            // without the lock.
            try { return DecodeLocked(stream); } catch { return Decode(97, stream); }
        }
        internal static byte[] Decode(long seed, object source) {
            Stream input = source as Stream;
            Stream current = input;
            MemoryStream result = null;
            int index;
            // The loop runs for index 1, 2 and 3, so it discards three header bytes; the fourth is
            // the flag byte.
            for (index = 1; index < 4; index++) { input.ReadByte(); }
            ushort flags = (ushort)input.ReadByte();
            // Complementing the flags means a cleared bit switches a step on: a flag byte of 0xF5
            // becomes 0xFF0A, so both bit 2 and bit 8 are set.
            flags = (ushort)~flags;
            if ((flags & 2) != 0) {
                {
                    var des = new System.Security.Cryptography.DESCryptoServiceProvider();
                    byte[] iv = new byte[8];
                    // The IV comes first, then the key, so the encrypted data starts 20 bytes into
                    // the stream.
                    input.Read(iv, 0, 8);
                    des.IV = iv;
                    byte[] key = new byte[8];
                    input.Read(key, 0, 8);
                    bool keyEmpty = true;
                    foreach (byte value in key) { if (value != 0) { keyEmpty = false; break; } }
                    // When every key byte read is zero, the assembly's public key token is used as
                    // the key instead.
                    if (keyEmpty) { key = GetPublicKeyToken(Assembly.GetExecutingAssembly()); }
                    des.Key = key;
                    if (DecryptBuffer == null) {
                        if (DecryptBufferCapacity == System.Int32.MaxValue) { DecryptBuffer.Capacity = (int)input.Length; }
                        else { DecryptBuffer.Capacity = DecryptBufferCapacity; }
                    }
                    DecryptBuffer.Position = 0;
                    {
                        var decryptor = des.CreateDecryptor();
                        {
                            int inputBlockSize = decryptor.InputBlockSize; int outputBlockSize = decryptor.OutputBlockSize;
                            {
                                byte[] outputBlock = new byte[decryptor.OutputBlockSize];
                                {
                                    byte[] inputBlock = new byte[decryptor.InputBlockSize];
                                    {
                                        int position = (int)input.Position;
                                        {
                                            int written;
                                            // Only blocks that end strictly before the stream's
                                            // end are sent to TransformBlock. With 8-byte blocks,
                                            // length 44 and position 20, blocks at 20 and 28 go
                                            // here, and the last 8 bytes go to
                                            // TransformFinalBlock.
                                            while (position + inputBlockSize < input.Length) {
                                                int read = input.Read(inputBlock, 0, inputBlockSize);
                                                written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                                                DecryptBuffer.Write(outputBlock, 0, written);
                                                position += inputBlockSize;
                                            }
                                            input.Read(inputBlock, 0, (int)(input.Length - position));
                                            {
                                                // The final call takes the remaining bytes, up to
                                                // one block, and handles padding, so it may return
                                                // fewer bytes than it was given.
                                                byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int)(input.Length - position));
                                                DecryptBuffer.Write(finalBlock, 0, finalBlock.Length);
                                                // Rewinds the decrypted buffer so the inflate step
                                                // reads it from the start.
                                                current = DecryptBuffer;
                                                current.Position = 0;
                                                result = DecryptBuffer;
                                            }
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
                            if ((flags & 8) != 0) {
                                {
                                    if (InflateBuffer == null) {
                                        if (InflateBufferCapacity == System.Int32.MinValue) { InflateBuffer.Capacity = (int)current.Length * 2; }
                                        else { InflateBuffer.Capacity = InflateBufferCapacity; }
                                    }
                                    InflateBuffer.Position = 0;
                                    // The source is the decrypted buffer if bit 2 was set,
                                    // otherwise the input stream from just past the flag byte.
                                    System.IO.Compression.DeflateStream inflater = new System.IO.Compression.DeflateStream(current, System.IO.Compression.CompressionMode.Decompress);
                                    int chunkSize = 1000; int count; byte[] chunk = new byte[chunkSize];
                                    // Reads 1000-byte chunks and stops after the first read that
                                    // returns fewer than 1000 bytes.
                                    do { count = inflater.Read(chunk, 0, chunkSize); if (count > 0) { InflateBuffer.Write(chunk, 0, count); } } while (count >= chunkSize); result = InflateBuffer;
                                }
                            }
                            // When neither step ran, result stays null and the bytes after the
                            // header are returned as read.
                            if (result != null) { return result.ToArray(); }
                            else {
                                byte[] remaining = new byte[input.Length - input.Position];
                                input.Read(remaining, 0, remaining.Length);
                                return remaining;
                            }
                        }
                    }
                }
            }
        }
    }
}
