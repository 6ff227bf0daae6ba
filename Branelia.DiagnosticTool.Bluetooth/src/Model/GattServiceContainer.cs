using Branelia.DiagnosticTool.Bluetooth.Enums;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Branelia.DiagnosticTool.Bluetooth.Model
{
    /// <summary>
    /// GATT service container.
    /// </summary>
    public class GattServiceContainer
    {
        /// <summary>
        /// Each container pairs one GATT service with a single characteristic and a ServiceType
        /// tag. The collection's lookups match on ServiceType and return the first match, or null
        /// when no entry has that type.
        /// </summary>
        public GattServiceContainer() { }

        /// <summary>
        /// Bluetooth LE device Gatt service
        /// </summary>
        public GattDeviceService Service { get; set; }

        /// <summary>
        /// Bluetooth LE Gatt service characteristics 
        /// </summary>
        public GattCharacteristic Characteristics { get; set; }

        /// <summary>
        ///  Gatt service C1, C2 etc..
        /// </summary>
        public GattServiceType ServiceType { get; set; }
    }
}
