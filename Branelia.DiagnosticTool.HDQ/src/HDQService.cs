namespace Branelia.DiagnosticTool.HDQ
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.IO.Ports;
    using System.Linq;

    /// <summary>
    /// Finds the HDQ adapters, which are serial ports. The appSettings key "HDQInterfacePort"
    /// names the adapter's port; without it every serial port of the machine is taken.
    /// </summary>
    public class HDQService : IDisposable
    {
        public const string PortSetting = "HDQInterfacePort";

        private string[] lastPorts = new string[0];

        public event EventHandler<HDQInterfaceDetectionEventArgs> HDQInterfaceDetectionEvent;

        public List<HDQInterface> GetAvailableHDQInterfaces()
        {
            var machinePorts = SerialPort.GetPortNames();
            var configured = ConfigurationManager.AppSettings[PortSetting];
            var ports = (string.IsNullOrWhiteSpace(configured) ? machinePorts : new[] { configured })
                .Where(p => machinePorts.Contains(p) || File.Exists(p))
                .ToArray();

            // Listeners hear of an adapter that came or went.
            if (!ports.SequenceEqual(lastPorts))
            {
                lastPorts = ports;
                HDQInterfaceDetectionEvent?.Invoke(this, new HDQInterfaceDetectionEventArgs());
            }
            return ports.Select(p => new HDQInterface(p)).ToList();
        }

        /// <summary>
        /// The port of the first adapter, handed to the bootloader for battery flashing.
        /// </summary>
        public string GetComPort()
        {
            return GetAvailableHDQInterfaces().FirstOrDefault()?.SerialNumber;
        }

        public void Dispose()
        {
            HDQInterfaceDetectionEvent = null;
        }
    }
}
