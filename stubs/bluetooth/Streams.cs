// Stand-in for the WinRT buffer types (Windows.Storage.Streams, Windows.Security.Cryptography,
// AsBuffer): the members the Bluetooth part calls, over a plain byte array.
using System;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Storage.Streams
{
    /// <summary>
    /// Only Length, read-only, here; the WinRT IBuffer also has Capacity and lets Length be set.
    /// </summary>
    public interface IBuffer
    {
        uint Length { get; }
    }

    internal sealed class ByteBuffer : IBuffer
    {
        internal ByteBuffer(byte[] bytes) { Bytes = bytes; }
        internal byte[] Bytes { get; }
        public uint Length => (uint)Bytes.Length;
    }

    public sealed class DataWriter
    {
        private readonly System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
        public void WriteBytes(byte[] value) => bytes.AddRange(value);
        public IBuffer DetachBuffer()
        {
            var buffer = new ByteBuffer(bytes.ToArray());
            bytes.Clear();
            return buffer;
        }
    }

    public sealed class DataReader
    {
        private readonly byte[] bytes;
        private int position;
        private DataReader(byte[] bytes) { this.bytes = bytes; }
        /// <summary>
        /// Takes only buffers this stub made; any other IBuffer throws InvalidCastException, where
        /// WinRT reads any buffer.
        /// </summary>
        public static DataReader FromBuffer(IBuffer buffer) => new DataReader(((ByteBuffer)buffer).Bytes);
        public void ReadBytes(byte[] value)
        {
            Array.Copy(bytes, position, value, 0, value.Length);
            position += value.Length;
        }
    }
}

namespace Windows.Security.Cryptography
{
    public static class CryptographicBuffer
    {
        public static void CopyToByteArray(IBuffer buffer, out byte[] value) => value = (byte[])((ByteBuffer)buffer).Bytes.Clone();
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source) => new ByteBuffer(source);
    }
}
