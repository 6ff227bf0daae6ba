/*
 * Observable model of a seen Bluetooth device: name, numeric address and last-seen time.
 */
using GalaSoft.MvvmLight;
using Branelia.DiagnosticTool.Bluetooth;
using System;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Models
{
    public class BluetoothDevice : ObservableObject
    {
        public BluetoothDevice()
        {

        }

        public string Name { get; set; }
        public ulong BluetoothAddress { get; set; }
        public DateTime LastObserved { get; set; }
        /// <summary>
        /// Recomputed from BluetoothAddress on every read, so it always follows the current
        /// address.
        /// </summary>
        public string MacAddress => BluetoothSecurity.BluetoothAddressToMacAddress(BluetoothAddress);
    }
}
