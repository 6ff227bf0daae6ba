namespace Branelia.DiagnosticTool.Bluetooth.Enums
{
    public enum GattServiceType
    {
        Unknown,
        DongleInformationsService,
        AuthorizationManagementService,
        ProtoBuffGattService,
        DongleFirmwareService,
        ESCPentheonFirmwareService
    }
}
