namespace Branelia.DiagnosticTool.HDQ
{
    using System;
    using System.IO.Ports;
    using System.Threading;

    /// <summary>
    /// One HDQ adapter on a serial port; its serial number is the port name.
    /// </summary>
    public class HDQInterface : IDisposable
    {
        private SerialPort port;

        public HDQInterface(string portName)
        {
            SerialNumber = portName;
        }

        public string SerialNumber { get; private set; }

        public void Open()
        {
            port = new SerialPort(SerialNumber, 115200, Parity.None, 8, StopBits.One);
            port.Open();
        }

        /// <summary>
        /// Returns whether the port is still open.
        /// </summary>
        public bool Close()
        {
            port?.Close();
            return port?.IsOpen ?? false;
        }

        /// <summary>
        /// Lets the adapter drive the HDQ line (RTS raised).
        /// </summary>
        public void EnableTransmission()
        {
            port.RtsEnable = true;
        }

        public void DisableTransmission()
        {
            port.RtsEnable = false;
        }

        /// <summary>
        /// Writes the bytes, then gives the adapter delay ms to pass them on.
        /// </summary>
        public void Write(int delay, byte[] data)
        {
            port.Write(data, 0, data.Length);
            Thread.Sleep(delay);
        }

        /// <summary>
        /// Reads up to count bytes; stops when no byte arrives within delay ms. The array holds
        /// only the bytes read.
        /// </summary>
        public byte[] ReadBytes(uint count, ref uint read, int delay)
        {
            var buffer = new byte[count];
            read = 0;
            port.ReadTimeout = Math.Max(delay, 1);
            try
            {
                while (read < count)
                {
                    read += (uint)port.Read(buffer, (int)read, (int)(count - read));
                }
            }
            catch (TimeoutException)
            {
            }
            Array.Resize(ref buffer, (int)read);
            return buffer;
        }

        public void Dispose()
        {
            Close();
            port?.Dispose();
            port = null;
        }
    }
}
