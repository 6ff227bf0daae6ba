// Stand-in for the Windows Bluetooth LE API (Windows.Devices.*): the types and members the Bluetooth
// part calls, async calls as Task. There is no radio here: every call reaches the simulated dongles
// on SimulatedRadio (Radio.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BluetoothStandIn;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothCacheMode { Cached, Uncached }

    public enum BluetoothConnectionStatus { Disconnected, Connected }

    public sealed class BluetoothLEDevice : IDisposable
    {
        private readonly SimulatedDongle dongle;

        private BluetoothLEDevice(SimulatedDongle dongle)
        {
            this.dongle = dongle;
            DeviceInformation = new DeviceInformation(dongle);
        }

        public string Name => dongle.Name;
        public DeviceInformation DeviceInformation { get; }
        /// <summary>
        /// In this stub the connection status follows pairing alone, unlike Windows, where it
        /// reports whether the link to the device is up.
        /// </summary>
        public BluetoothConnectionStatus ConnectionStatus => dongle.IsPaired ? BluetoothConnectionStatus.Connected : BluetoothConnectionStatus.Disconnected;
        /// <summary>
        /// This stub never raises the event, unlike Windows, which raises it whenever the
        /// connection status changes.
        /// </summary>
        public event TypedEventHandler<BluetoothLEDevice, object> ConnectionStatusChanged;

        public static Task<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress)
        {
            var dongle = SimulatedRadio.Find(bluetoothAddress);
            return Task.FromResult(dongle == null ? null : new BluetoothLEDevice(dongle));
        }

        public static string GetDeviceSelectorFromPairingState(bool pairingState) => "System.Devices.Aep.IsPaired:=" + pairingState;

        /// <summary>
        /// The cache mode is ignored here, and the result carries no Status, unlike Windows, where
        /// GattDeviceServicesResult reports one.
        /// </summary>
        public Task<GattDeviceServicesResult> GetGattServicesAsync(BluetoothCacheMode cacheMode)
        {
            var services = dongle.Services.Keys.Select(uuid => new GattDeviceService(dongle, uuid)).ToList();
            return Task.FromResult(new GattDeviceServicesResult(services));
        }

        public void Dispose() { }
    }
}

namespace Windows.Devices.Bluetooth.Advertisement
{
    public enum BluetoothLEScanningMode { Passive, Active }

    public enum BluetoothLEAdvertisementWatcherStatus { Created, Started, Stopping, Stopped, Aborted }

    public sealed class BluetoothLEAdvertisementFilter { }

    public sealed class BluetoothLEAdvertisement
    {
        public string LocalName { get; internal set; }
    }

    public sealed class BluetoothLEAdvertisementReceivedEventArgs
    {
        public ulong BluetoothAddress { get; internal set; }
        public BluetoothLEAdvertisement Advertisement { get; internal set; }
    }

    public sealed class BluetoothLEAdvertisementWatcher
    {
        public bool AllowExtendedAdvertisements { get; set; }
        public BluetoothLEScanningMode ScanningMode { get; set; }
        public BluetoothLEAdvertisementFilter AdvertisementFilter { get; set; }
        public BluetoothLEAdvertisementWatcherStatus Status { get; private set; }
        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received;

        /// <summary>Hears every dongle on the radio once, on a background thread.</summary>
        public void Start()
        {
            // This stub reports each dongle once and ignores the filter and scanning mode, unlike
            // Windows, which keeps reporting advertisements that match the filter until the
            // watcher is stopped.
            Status = BluetoothLEAdvertisementWatcherStatus.Started;
            Task.Run(() =>
            {
                foreach (var dongle in SimulatedRadio.Dongles)
                    if (Status == BluetoothLEAdvertisementWatcherStatus.Started)
                        Received?.Invoke(this, new BluetoothLEAdvertisementReceivedEventArgs { BluetoothAddress = dongle.Address, Advertisement = new BluetoothLEAdvertisement { LocalName = dongle.Name } });
            });
        }

        /// <summary>
        /// Status goes straight to Stopped and no Stopped event is raised, unlike Windows, which
        /// passes through Stopping and raises Stopped.
        /// </summary>
        public void Stop() => Status = BluetoothLEAdvertisementWatcherStatus.Stopped;
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus { Success, Unreachable, ProtocolError, AccessDenied }

    public enum GattWriteOption { WriteWithResponse, WriteWithoutResponse }

    public enum GattClientCharacteristicConfigurationDescriptorValue { None, Notify, Indicate }

    public static class GattServiceUuids
    {
        public static Guid DeviceInformation { get; } = SimulatedDongle.SigUuid(0x180A);
    }

    public static class GattCharacteristicUuids
    {
        public static Guid SerialNumberString { get; } = SimulatedDongle.SigUuid(0x2A25);
        public static Guid FirmwareRevisionString { get; } = SimulatedDongle.SigUuid(0x2A26);
    }

    public sealed class GattDeviceServicesResult
    {
        internal GattDeviceServicesResult(IReadOnlyList<GattDeviceService> services) { Services = services; }
        public IReadOnlyList<GattDeviceService> Services { get; }
    }

    public sealed class GattCharacteristicsResult
    {
        internal GattCharacteristicsResult(IReadOnlyList<GattCharacteristic> characteristics) { Characteristics = characteristics; }
        public IReadOnlyList<GattCharacteristic> Characteristics { get; }
    }

    public sealed class GattReadResult
    {
        internal GattReadResult(IBuffer value) { Value = value; }
        public IBuffer Value { get; }
    }

    public sealed class GattValueChangedEventArgs
    {
        internal GattValueChangedEventArgs(IBuffer value) { CharacteristicValue = value; }
        public IBuffer CharacteristicValue { get; }
    }

    public sealed class GattDeviceService : IDisposable
    {
        private readonly SimulatedDongle dongle;
        internal GattDeviceService(SimulatedDongle dongle, Guid uuid) { this.dongle = dongle; Uuid = uuid; }
        public Guid Uuid { get; }

        public Task<GattCharacteristicsResult> GetCharacteristicsAsync()
        {
            var characteristics = dongle.Services[Uuid].Select(uuid => new GattCharacteristic(dongle, this, uuid)).ToList();
            return Task.FromResult(new GattCharacteristicsResult(characteristics));
        }

        public void Dispose() { }
    }

    public sealed class GattCharacteristic
    {
        private readonly SimulatedDongle dongle;
        private readonly object sync = new object();
        private Task notifications = Task.CompletedTask;
        private bool notify;

        internal GattCharacteristic(SimulatedDongle dongle, GattDeviceService service, Guid uuid) { this.dongle = dongle; Service = service; Uuid = uuid; }

        public Guid Uuid { get; }
        public GattDeviceService Service { get; }
        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        public Task<GattReadResult> ReadValueAsync()
        {
            var value = dongle.IsPaired ? dongle.Read(Uuid) : null;
            return Task.FromResult(new GattReadResult(value == null ? null : new ByteBuffer(value)));
        }

        public Task<GattCommunicationStatus> WriteValueAsync(IBuffer value) => WriteValueAsync(value, GattWriteOption.WriteWithResponse);

        /// <summary>
        /// Hands the bytes to the dongle; its answers come back as notifications, in order, a little
        /// later and on another thread, as over the air. The write completes once the notifications
        /// before it are handed on: never on the caller's thread, nor while the caller's own
        /// notification handler still runs.
        /// </summary>
        public Task<GattCommunicationStatus> WriteValueAsync(IBuffer value, GattWriteOption writeOption)
        {
            if (!dongle.IsPaired)
                return Task.FromResult(GattCommunicationStatus.AccessDenied);
            // The write option is ignored, and any buffer not made as a ByteBuffer fails this
            // cast, unlike Windows, which takes any IBuffer.
            var bytes = ((ByteBuffer)value).Bytes;
            var answers = dongle.Write(Uuid, bytes);
            Task<GattCommunicationStatus> written;
            lock (sync)
            {
                written = notifications.ContinueWith(_ => GattCommunicationStatus.Success);
                notifications = notifications.ContinueWith(_ =>
                {
                    Thread.Sleep(20);
                    foreach (var answer in answers)
                        if (notify)
                            ValueChanged?.Invoke(this, new GattValueChangedEventArgs(new ByteBuffer(answer)));
                });
            }
            return written;
        }

        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            // Only Notify turns notifications on here, so Indicate leaves them off, unlike
            // Windows, where indications also reach ValueChanged.
            notify = clientCharacteristicConfigurationDescriptorValue == GattClientCharacteristicConfigurationDescriptorValue.Notify;
            return Task.FromResult(GattCommunicationStatus.Success);
        }
    }
}

namespace Windows.Devices.Enumeration
{
    public enum DevicePairingKinds { None = 0, ConfirmOnly = 1, DisplayPin = 2, ProvidePin = 4 }

    public enum DevicePairingProtectionLevel { Default, None, Encryption, EncryptionAndAuthentication }

    public enum DevicePairingResultStatus { Paired, AlreadyPaired = 3, AuthenticationFailure = 9 }

    public enum DeviceUnpairingResultStatus { Unpaired, AlreadyUnpaired }

    public sealed class DevicePairingResult
    {
        internal DevicePairingResult(DevicePairingResultStatus status) { Status = status; }
        public DevicePairingResultStatus Status { get; }
    }

    public sealed class DeviceUnpairingResult
    {
        internal DeviceUnpairingResult(DeviceUnpairingResultStatus status) { Status = status; }
        public DeviceUnpairingResultStatus Status { get; }
    }

    public sealed class DevicePairingRequestedEventArgs
    {
        internal string AcceptedPin { get; private set; }
        public void Accept(string pin) => AcceptedPin = pin;
    }

    public sealed class DeviceInformationCustomPairing
    {
        private readonly SimulatedDongle dongle;
        internal DeviceInformationCustomPairing(SimulatedDongle dongle) { this.dongle = dongle; }
        public event TypedEventHandler<DeviceInformationCustomPairing, DevicePairingRequestedEventArgs> PairingRequested;

        /// <summary>Asks the handler for the PIN and pairs when the dongle accepts it.</summary>
        public Task<DevicePairingResult> PairAsync(DevicePairingKinds pairingKindsSupported, DevicePairingProtectionLevel minProtectionLevel)
        {
            if (dongle.IsPaired)
                return Task.FromResult(new DevicePairingResult(DevicePairingResultStatus.AlreadyPaired));
            var args = new DevicePairingRequestedEventArgs();
            if ((pairingKindsSupported & DevicePairingKinds.ProvidePin) != 0)
                PairingRequested?.Invoke(this, args);
            return Task.FromResult(new DevicePairingResult(dongle.Pair(args.AcceptedPin) ? DevicePairingResultStatus.Paired : DevicePairingResultStatus.AuthenticationFailure));
        }
    }

    public sealed class DeviceInformationPairing
    {
        private readonly SimulatedDongle dongle;
        internal DeviceInformationPairing(SimulatedDongle dongle) { this.dongle = dongle; Custom = new DeviceInformationCustomPairing(dongle); }
        public bool IsPaired => dongle.IsPaired;
        public bool CanPair => !dongle.IsPaired;
        public DeviceInformationCustomPairing Custom { get; }

        public Task<DeviceUnpairingResult> UnpairAsync()
        {
            var status = dongle.IsPaired ? DeviceUnpairingResultStatus.Unpaired : DeviceUnpairingResultStatus.AlreadyUnpaired;
            dongle.IsPaired = false;
            return Task.FromResult(new DeviceUnpairingResult(status));
        }
    }

    public sealed class DeviceInformation
    {
        internal DeviceInformation(SimulatedDongle dongle) { Name = dongle.Name; Pairing = new DeviceInformationPairing(dongle); }
        public string Name { get; }
        public DeviceInformationPairing Pairing { get; }

        /// <summary>Understands the selectors of BluetoothLEDevice.GetDeviceSelectorFromPairingState.</summary>
        public static Task<DeviceInformationCollection> FindAllAsync(string aqsFilter)
        {
            // Only the pairing-state selector is read: any filter not ending in True selects
            // unpaired dongles, unlike Windows, which parses the whole AQS string.
            var paired = aqsFilter.EndsWith(bool.TrueString);
            return Task.FromResult(new DeviceInformationCollection(SimulatedRadio.Dongles.Where(x => x.IsPaired == paired).Select(x => new DeviceInformation(x)).ToList()));
        }
    }

    public sealed class DeviceInformationCollection : System.Collections.ObjectModel.ReadOnlyCollection<DeviceInformation>
    {
        internal DeviceInformationCollection(IList<DeviceInformation> list) : base(list) { }
    }
}
