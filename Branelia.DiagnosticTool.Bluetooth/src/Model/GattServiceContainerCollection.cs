/*
 * List of loaded service containers with lookups by type. Each property scans the list and returns
 * the first match or null, so a missing service reads as null and with duplicates the earliest
 * added wins.
 */
using Branelia.DiagnosticTool.Bluetooth.Enums;
using System.Collections.Generic;
using System.Linq;

namespace Branelia.DiagnosticTool.Bluetooth.Model
{
    /// <summary>
    /// GattServiceContainer wrapper
    /// </summary>
    public class GattServiceContainerCollection : List<GattServiceContainer>
    {
        /// <summary>
        /// ProtoBuff service.
        /// </summary>
        public GattServiceContainer ProtoBuffGattService => this.FirstOrDefault(x => x.ServiceType == GattServiceType.ProtoBuffGattService);

        /// <summary>
        /// Authorization management service.
        /// </summary>
        public GattServiceContainer AuthorizationManagementService => this.FirstOrDefault(x => x.ServiceType == GattServiceType.AuthorizationManagementService);

        /// <summary>
        /// Version management service.
        /// </summary>
        public GattServiceContainer DongleInformationsService => this.FirstOrDefault(x => x.ServiceType == GattServiceType.DongleInformationsService);

        /// <summary>
        /// Dongle firmware service.
        /// </summary>
        public GattServiceContainer DongleFirmwareService => this.FirstOrDefault(x => x.ServiceType == GattServiceType.DongleFirmwareService);

        /// <summary>
        /// ESC firmware service.
        /// </summary>
        public GattServiceContainer ESCPentheonFirmwareService => this.FirstOrDefault(x => x.ServiceType == GattServiceType.ESCPentheonFirmwareService);

        /// <summary>
        /// Same result as DongleFirmwareService, reached through the shared finder.
        /// </summary>
        public Model.GattServiceContainer? BluetoothFirmwareService
        {
            get { return FindByServiceType(Enums.GattServiceType.DongleFirmwareService); }
        }
        public Model.GattServiceContainer? EscFirmwareService
        {
            get { return FindByServiceType(Enums.GattServiceType.ESCPentheonFirmwareService); }
        }

        /// <summary>
        /// Linear scan returning the first container of that type, or null when none was added.
        /// </summary>
        private Model.GattServiceContainer? FindByServiceType(GattServiceType serviceType)
        {
            return this.FirstOrDefault(x => x.ServiceType == serviceType);
        }
    }
}
