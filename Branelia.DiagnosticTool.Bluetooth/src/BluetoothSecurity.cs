/*
 * Converts between colon-separated hex MAC text and the 48-bit address number, and derives a
 * decimal passkey from the last three address bytes.
 */
using Serilog;
using System;

namespace Branelia.DiagnosticTool.Bluetooth
{
    public class BluetoothSecurity
    {
        public const int MacAddressLength = 12;
        public const int PasskeyLength = 6;

        /// <summary>
        /// Colons are removed and the rest parsed as hex: "00:00:00:00:01:0A" gives 0x10A, 266.
        /// </summary>
        public static ulong MACToBluetoothAddress(string mac)
        {
            return Convert.ToUInt64(mac.Replace(":", ""), 16);
        }

        /// <summary>
        /// Maps a nibble 0 to 15 to its uppercase hex digit code: 11 gives 'A' + 1, 'B'.
        /// </summary>
        static int AddOffset(int i)
        {
            if (i >= 10)
                return 'A' + (char)(i - 10);
            return '0' + (char)i;
        }


        /// <summary>
        /// Takes 4 bits at a time from bit 44 down, two digits per group with colons between; bits
        /// above 47 are ignored. 0x10A gives "00:00:00:00:01:0A".
        /// </summary>
        public static string BluetoothAddressToMacAddress(ulong bluetoothAddress)
        {
            string macAddress = "";
            macAddress += (char)(AddOffset((int)((bluetoothAddress & 0xF00000000000) >> 44)));
            macAddress += (char)(AddOffset((int)((bluetoothAddress & 0xF0000000000) >> 40)));
            macAddress += ":" + (char)(AddOffset((int)((bluetoothAddress & 0xF000000000) >> 36)));
            macAddress += (char)(AddOffset((int)((bluetoothAddress & 0xF00000000) >> 32)));
            macAddress += ":" + (char)(AddOffset((int)((bluetoothAddress & 0xF0000000) >> 28)));
            macAddress += (char)(AddOffset((int)((bluetoothAddress & 0xF000000) >> 24)));
            macAddress += ":" + (char)(AddOffset((int)((bluetoothAddress & 0xF00000) >> 20)));
            macAddress += (char)(AddOffset((int)((bluetoothAddress & 0xF0000) >> 16)));
            macAddress += ":" + (char)(AddOffset((int)((bluetoothAddress & 0xF000) >> 12)));
            macAddress += (char)(AddOffset((int)((bluetoothAddress & 0xF00) >> 8)));
            macAddress += ":" + (char)(AddOffset((int)((bluetoothAddress & 0xF0) >> 4)));
            macAddress += (char)(AddOffset((int)(bluetoothAddress & 0xF)));
            return macAddress;
        }

        /// <summary>
        /// Keeps the last six hex digits and writes them in decimal without padding: "…:00:01:0A"
        /// gives 0x00010A, "266". Input shorter than six digits makes Substring throw; this is
        /// logged and rethrown.
        /// </summary>
        public static string MacAddressToPassKey(string macAddress)
        {
            try
            {
                macAddress = macAddress.Replace(":", "");
                macAddress = macAddress.Substring(macAddress.Length - 6);
                uint bin = Convert.ToUInt32(macAddress, 16);
                return Convert.ToString(bin);
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Failed to convert MacAddress To Passkey");
                throw;
            }
        }
    }
}
