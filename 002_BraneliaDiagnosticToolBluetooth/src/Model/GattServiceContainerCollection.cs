using System.Collections.Generic;
using System.Linq;
using Branelia.DiagnosticTool.Bluetooth.Enums;

namespace Branelia.DiagnosticTool.Bluetooth.Model
{
    public class GattServiceContainerCollection : List<Model.GattServiceContainer>
    {
        public Model.GattServiceContainer? AuthorizationManagementService
        {
            get { return FindByServiceType(Enums.GattServiceType.AuthorizationManagementService); }
        }

        public Model.GattServiceContainer? DongleInformationsService
        {
            get { return FindByServiceType(Enums.GattServiceType.DongleInformationsService); }
        }

        public Model.GattServiceContainer? ProtoBuffGattService
        {
            get { return FindByServiceType(Enums.GattServiceType.ProtoBuffGattService); }
        }

        public Model.GattServiceContainer? BluetoothFirmwareService
        {
            get { return FindByServiceType(Enums.GattServiceType.DongleFirmwareService); }
        }
        public Model.GattServiceContainer? EscFirmwareService
        {
            get { return FindByServiceType(Enums.GattServiceType.ESCPentheonFirmwareService); }
        }

        private Model.GattServiceContainer? FindByServiceType(GattServiceType serviceType)
        {
            return this.FirstOrDefault(x => x.ServiceType == serviceType);
        }
    }
}
