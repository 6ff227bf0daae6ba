using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Branelia.DiagnosticTool.Bluetooth.Enums;

namespace Branelia.DiagnosticTool.Bluetooth.Model
{
    public class GattServiceContainer
    {
        public GattServiceType ServiceType { get; set; }
        public GattDeviceService Service { get; set; }
        public GattCharacteristic Characteristics { get; set; }
    }
}
