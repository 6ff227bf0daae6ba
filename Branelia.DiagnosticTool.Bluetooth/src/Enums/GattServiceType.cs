/*
 * Numbers six GATT service kinds explicitly from 0 to 5, with Unknown at 0 so a default value maps
 * to it.
 */
namespace Branelia.DiagnosticTool.Bluetooth.Enums
{
    public enum GattServiceType
    {
        Unknown = 0,
        ProtoBuffGattService = 1,
        DongleInformationsService = 2,
        DongleFirmwareService = 3,
        ESCPentheonFirmwareService = 4,
        AuthorizationManagementService = 5,
    }
}
