/*
 * Static table of the five service and characteristic UUID pairs the connection code looks for,
 * each tagged with the service type used to route notifications and find the container later.
 * Consts yields them in the order LoadGattServicesAsync walks them.
 */
using System;
using System.Collections.Generic;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Branelia.DiagnosticTool.Bluetooth.Enums;

namespace Branelia.DiagnosticTool.Bluetooth
{
    public static class Gatt
    {
        /// <summary>
        /// The standard Device Information service and its Serial Number String characteristic; the
        /// other four entries use custom 128-bit UUIDs.
        /// </summary>
        private static GattConst dongleInformationGattService = new GattConst()
        {
            ServiceId = GattServiceUuids.DeviceInformation, //0X180A
            CharacteristicId = GattCharacteristicUuids.SerialNumberString, //0X2A25
            Type = GattServiceType.DongleInformationsService
        };

        /// <summary>
        /// Ble command messages are written to this characteristic.
        /// </summary>
        private static GattConst authorizationGattService = new GattConst()
        {
            ServiceId = new Guid("6D6F6720-E333-11EA-9B5C-0050C28F411F"),
            CharacteristicId = new Guid("6D6F6720-E333-11EA-9B5C-0050C28F262A"),
            Type = GattServiceType.AuthorizationManagementService
        };

        private static GattConst firmwareUpdateGattService = new GattConst()
        {
            ServiceId = new Guid("6D6F6722-E333-11EA-9B5C-0050C28F411F"), // LE Firmware Service
            CharacteristicId = new Guid("6D6F6722-E333-11EA-9B5C-0050C28F431F"), // DONGLE_FIRMWARE_SERVICE_CHAR_UUID_PACKAGE 
            Type = GattServiceType.DongleFirmwareService
        };

        private static GattConst escFirmwareUpdateGattService = new GattConst()
        {
            ServiceId = new Guid("6D6F6724-E333-11EA-9B5C-0050C28F411F"), // ESC_FIRMWARE_LE_UUID_SERVICE 
            CharacteristicId = new Guid("6D6F6724-E333-11EA-9B5C-0050C28F431F"), //ESC_FIRMWARE_SERVICE_CHAR_UUID_PACKAGE
            Type = GattServiceType.ESCPentheonFirmwareService
        };

        /// <summary>
        /// All other protobuf messages are written here and its replies read.
        /// </summary>
        private static GattConst consoleGattService = new GattConst()
        {
            ServiceId = new Guid("6D6F671A-E333-11EA-9B5C-0050C28F411F"),
            CharacteristicId = new Guid("6D6F671A-E333-11EA-9B5C-0050C28F262A"),
            Type = GattServiceType.ProtoBuffGattService
        };

        public static GattConst DongleInformationGattService
        {
            get { return dongleInformationGattService; }
        }

        /// <summary>
        /// Read once while loading services, from the same standard service, but kept in no
        /// container.
        /// </summary>
        public static Guid DongleInformationGattFirmwareVersion
        {
            get { return GattCharacteristicUuids.FirmwareRevisionString; }
        }

        public static Guid DongleInformationGattSerialNumber
        {
            get { return dongleInformationGattService.CharacteristicId; }
        }

        /// <summary>
        /// A new list on each read, so changing it leaves the table alone; the GattConst objects
        /// themselves are shared.
        /// </summary>
        public static List<GattConst> Consts
        {
            get { return new List<GattConst> { dongleInformationGattService, authorizationGattService, firmwareUpdateGattService, escFirmwareUpdateGattService, consoleGattService }; }
        }

        public class GattConst
        {
            public Guid ServiceId { get; set; }
            public Guid CharacteristicId { get; set; }
            public GattServiceType Type { get; set; }
        }
    }
}
