/*
 * Finds the device by advertised name, pairs it with a passkey derived from its address, loads its
 * GATT services and exchanges protobuf messages with it. PairDeviceAsync removes any earlier
 * pairing, pairs with the PIN and calls LoadGattServicesAsync, which subscribes notifications and
 * hands the two firmware characteristics to their services. SendMessageAsync frames each Msg and
 * writes Ble commands to the authorization characteristic and all others to the protobuf one.
 * ProtoBuffGattCharacteristic_ValueChanged unframes replies and either raises events or sets the
 * configuration flags that the init and finalize calls poll. When the dongle firmware service
 * raises reset, the device is paired and authorized again and that update resumes.
 */
using Force.Crc32;
using Windows.Storage.Streams;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Branelia.DiagnosticTool.Bluetooth.Model;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Security.Cryptography;
using System.Linq;
using Branelia.DiagnosticTool.Bluetooth.Enums;
using System.Net.Http;
using System.IO;
using Branelia.DiagnosticTool.Essentials;

namespace Branelia.DiagnosticTool.Bluetooth
{
    public class BluetoothService
    {
        /// <summary>
        /// Advertised local names ending in this raise DeviceFound; all others are ignored.
        /// </summary>
        private const string DongleNameSuffix = "HLM";
        /// <summary>
        /// Subscribers per event key, used the same way as in the firmware services.
        /// </summary>
        protected EventHandlerList eventHandlers = new EventHandlerList();
        private static readonly object connectedEventKey = new object();
        private static readonly object disconnectedEventKey = new object();
        private static readonly object deviceFoundEventKey = new object();
        private static readonly object readEventKey = new object();
        private static readonly object authEventKey = new object();
        private static readonly object escBootEventKey = new object();
        private static readonly object bluetoothFirmwareReadEventKey = new object();
        public BluetoothFirmware.BluetoothFirmwareService BluetoothFirmwareService { get; set; }
        public EscFirmware.EscFirmwareService EscFirmwareService { get; set; }
        public bool IsPairing { get { return isPairing; } }
        public Model.Credentials Credentials { get { return credentials; } }
        /// <summary>
        /// Held while polling the configuration flags, so concurrent finalize and init waits on one
        /// instance run one after the other.
        /// </summary>
        private object syncObject = new object();
        /// <summary>
        /// Also tells PairDeviceAsync whether to restart the watcher once pairing ends.
        /// </summary>
        public bool IsScanning;
        private bool isPairing = false;
        /// <summary>
        /// Set by a Set reply whose seqnum is SettingConfigurationKey; configurationInitialized
        /// below is set by one whose seqnum is 0.
        /// </summary>
        public bool configurationFinished = false;
        public bool configurationInitialized = false;
        public bool loadingCredentials = false;

        /// <summary>
        /// Active scanning also requests scan responses; the empty filter passes every
        /// advertisement to OnReceived.
        /// </summary>
        private BluetoothLEAdvertisementWatcher? Watcher = new()
        {
            AllowExtendedAdvertisements = true,
            ScanningMode = BluetoothLEScanningMode.Active,
            AdvertisementFilter = new BluetoothLEAdvertisementFilter()
            {
            }
        };

        /// <summary>
        /// Filled by LoadGattServicesAsync; SendMessageAsync and GetBluetoothDongleCredentials pick
        /// their characteristics from it by service type.
        /// </summary>
        private GattServiceContainerCollection gattServices = new();
        private BluetoothLEDevice? device;

        private Credentials credentials;
        public bool IsConnectedDevice(string name)
        {
            bool equal = false;
            if (device != null && device.Name == name)
                equal = true;
            return equal;
        }

        /// <summary>
        /// Kept from the last pairing request, so the reset handler can pair again with the same
        /// address and passkey.
        /// </summary>
        private string passkey;
        private ulong bluetoothAddress;
        /// <summary>
        /// Retry counter of SendMessageAsync, kept on the instance; it returns to 0 after a success
        /// and when the final failure is thrown.
        /// </summary>
        private int attempt = 0;
        public BluetoothService()
        {
            BluetoothFirmwareService = new BluetoothFirmware.BluetoothFirmwareService();
            EscFirmwareService = new EscFirmware.EscFirmwareService();
            BluetoothFirmwareService.OnReset += BluetoothFirmwareService_OnReset;
            Watcher!.Received += OnReceived;
        }

        /// <summary>
        /// Runs when the firmware service raises reset. Each round waits 1 s, tries PairDeviceAsync
        /// and then requests authorization; a thrown round waits one more second. Rounds repeat
        /// until pairing returns true. Then the firmware update resumes with a new image list.
        /// Being async void, an exception from that last call does not reach the code that raised
        /// the event.
        /// </summary>
        private async void BluetoothFirmwareService_OnReset(object? sender, EventArgs e)
        {
            bool result = false;
            while (!result)
            {
                int failed = 0;
                try
                {
                    await Task.Delay(1000);
                    result = await PairDeviceAsync(passkey, bluetoothAddress);
                    bool authorized = await AuthorizeDeviceMacAddressAsync(BluetoothSecurity.BluetoothAddressToMacAddress(bluetoothAddress));
                    bool tryAgain = false;
                    int iterator = 0;
                    // Authorization returning true means 15 one-second waits, 15 s, before the
                    // pairing result is checked; false skips the wait.
                    while (authorized && !tryAgain)
                    {
                        await Task.Delay(System.TimeSpan.FromSeconds(1));
                        if ((++iterator) == 15) tryAgain = true;
                    }
                }
                catch (Exception)
                {
                    failed = 1;
                }
                if (failed == 1)
                {
                    await Task.Delay(1000);
                }
            }
            await BluetoothFirmwareService.ContinueFirmwareUpdate();
        }

        public void StartScanning()
        {
            IsScanning = true;
            Watcher!.Start();
        }
        public void StopScanning()
        {
            IsScanning = false;
            Watcher!.Stop();
        }

        /// <summary>
        /// Every matching advertisement raises DeviceFound, so subscribers see the same address
        /// repeatedly while it advertises.
        /// </summary>
        private void OnReceived(BluetoothLEAdvertisementWatcher watcher, BluetoothLEAdvertisementReceivedEventArgs btAdv)
        {
            if (String.IsNullOrEmpty(btAdv.Advertisement.LocalName))
                return;

            if (btAdv.Advertisement.LocalName.EndsWith(DongleNameSuffix))
            {
                DeviceFoundEventHandler(new BluetoothEventArgs() { DeviceName = btAdv.Advertisement.LocalName, BluetoothAddress = btAdv.BluetoothAddress});
            }
        }

        /// <summary>
        /// Only the disconnected status raises an event; reconnection is not reported.
        /// </summary>
        private void Device_ConnectionStatusChanged(BluetoothLEDevice sender, object args)
        {
            if (sender.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            {
                DisconnectedEventHandler(new BluetoothEventArgs() { IsConnected = false });
            }
        }

        public async Task DisconnectBluetoothDevice(string deviceName)
        {
            if (device != null && device.Name == deviceName)
                await this.Disconnect();
        }
        /// <summary>
        /// Disposes and forgets every loaded service before unpairing by name and disposing the
        /// device, so later sends find no characteristics until the next pairing loads them.
        /// </summary>
        public async Task Disconnect()
        {
            foreach (var gattService in gattServices)
            {
                gattService.Service.Dispose();
            }
            gattServices.Clear();

            if (device != null)
            {
                await UnPairDevice(device.Name);
                device!.Dispose();
            }
            device = null;
        }

        public async Task<bool> PairToDevicesMacAddressAsync(string macAddress) {
            passkey = BluetoothSecurity.MacAddressToPassKey(macAddress);
            bluetoothAddress = BluetoothSecurity.MACToBluetoothAddress(macAddress);
            return await PairDeviceAsync(passkey, bluetoothAddress);
        }
        /// <summary>
        /// Derives the passkey from the address number through its MAC text, e.g. 0x…00010A gives
        /// "266", and stores both for re-pairing.
        /// </summary>
        public async Task<bool> PairDeviceByBluetoothAddress(ulong bluetoothAddress)
        {
            passkey = BluetoothSecurity.MacAddressToPassKey(BluetoothSecurity.BluetoothAddressToMacAddress(bluetoothAddress));
            this.bluetoothAddress = bluetoothAddress;
            return await PairDeviceAsync(passkey, bluetoothAddress);
        }

        /// <summary>
        /// Returns false at once while another pairing runs. Each attempt replaces credentials with
        /// an empty object and stops the watcher. The finally restarts the watcher when IsScanning
        /// and clears isPairing on every path, including exceptions, which propagate.
        /// </summary>
        public async Task<bool> PairDeviceAsync(string passkey, ulong bluetoothAddress)
        {
            if (isPairing)
                return false;
            try
            {
                credentials = new Credentials();
                isPairing = true;
                if (IsScanning)
                    Watcher!.Stop();
                device = await Windows.Devices.Bluetooth.BluetoothLEDevice.FromBluetoothAddressAsync(bluetoothAddress);

                if (device != null)
                {
                    // An existing pairing is removed and the device object fetched again, so the
                    // new pairing uses the current passkey.
                    if (device.DeviceInformation.Pairing.IsPaired)
                    {
                        foreach (var gattService in gattServices)
                            gattService.Service.Dispose();
                        gattServices.Clear();
                        await BluetoothService.UnPairDevice(device.Name);
                        device = await Windows.Devices.Bluetooth.BluetoothLEDevice.FromBluetoothAddressAsync(bluetoothAddress);
                        System.Threading.Thread.Sleep(250);
                    }
                    // When the device cannot be paired, nothing else happens and the method
                    // returns false after the finally.
                    if (device.DeviceInformation.Pairing.CanPair)
                    {
                        // Pair the device
                        device.DeviceInformation.Pairing.Custom.PairingRequested += (sender, pairArgs) =>
                        {
                            // Answers the ProvidePin request with the passkey; the handler is
                            // attached before PairAsync so the request is caught.
                            pairArgs.Accept(passkey);
                            Log.Logger.Information("Passkey accepted");
                        };
                        System.Threading.Thread.Sleep(100);
                        DevicePairingResult pairingResult = await device.DeviceInformation.Pairing.Custom.PairAsync(DevicePairingKinds.ProvidePin, DevicePairingProtectionLevel.EncryptionAndAuthentication);
                        // Checks the status up to 50 times 100 ms apart, about 5 s, leaving early
                        // when it reads Paired.
                        for (var i = 0; i < 50; i++)
                        {
                            if (pairingResult.Status == DevicePairingResultStatus.Paired) break;
                            System.Threading.Thread.Sleep(100);
                        }
                        // A failed pairing disposes and clears the device, so IsConnectedDevice
                        // reports false.
                        if (pairingResult.Status != DevicePairingResultStatus.Paired)
                        {
                            device.Dispose();
                            device = null;
                            return false;
                        }
                        // The status handler is attached only after a successful pairing, and true
                        // is returned only after the services have loaded.
                        device.ConnectionStatusChanged += Device_ConnectionStatusChanged;
                        await LoadGattServicesAsync();
                        Serilog.Log.Logger.Information("Loaded Gatt Services");
                        return true;
                    }
                }
            }
            finally
            {
                if (IsScanning)
                    if (Watcher!.Status != BluetoothLEAdvertisementWatcherStatus.Started)
                        Watcher!.Start();
                isPairing = false;
            }
            return false;
        }

        /// <summary>
        /// Fetches a token for the address and sends it as ActualDongleAuthPermission in a Ble
        /// message on the authorization characteristic. True means the message was sent; the write
        /// status is discarded. IOException is logged and rethrown, and any other exception gives
        /// false.
        /// </summary>
        public async Task<bool> AuthorizeDeviceMacAddressAsync(string macAddress)
        {
            Log.Logger.Information("Start Authorise Mac Address");
            ulong bluetoothAddress = BluetoothSecurity.MACToBluetoothAddress(macAddress);
            try
            {
                string data = await GetAccessTokenAsync(bluetoothAddress);
                byte[] bytes = new byte[32];
                for (int i = 0; i < data.Length; i = i + 2)
                {
                    // Hex pairs fill the 32-byte array from the front: "0A1B" gives 0x0A, 0x1B and
                    // 30 zero bytes. An odd length, non-hex text or more than 64 characters throws
                    // into the general catch.
                    bytes[i / 2] = Convert.ToByte(data.Substring(i, 2), 16);
                }
                Data filter = GetData(Data.Item.ActualDongleAuthPermission, new Variant() { B = bytes });
                Msg msg = GetMessage(Msg.Cmd.Ble);
                msg.Datas.Add(filter);
                _ = await SendMessageAsync(msg);
                return true;
            }
            catch (System.IO.IOException ex)
            {
                Log.Logger.Error(ex.ToString());
                throw;
            }
            catch (Exception e) 
            {
                Log.Logger.Error(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Lists the paired LE devices and unpairs the first one with the given name; with no match
        /// nothing happens.
        /// </summary>
        private static async Task UnPairDevice(string deviceName)
        {
            DeviceInformationCollection deviceInfoCollection
                = await DeviceInformation.FindAllAsync(BluetoothLEDevice.GetDeviceSelectorFromPairingState(true));

            DeviceInformation? deviceInfo = deviceInfoCollection.FirstOrDefault(x => x.Name == deviceName);
            if (deviceInfo != null)
            {
                await deviceInfo.Pairing.UnpairAsync();
            }
        }

        /// <summary>
        /// Reads the services uncached from the device, then for each known definition finds the
        /// service and the matching characteristic. Services absent on the device are only logged,
        /// so later lookups in gattServices can return null.
        /// </summary>
        private async Task LoadGattServicesAsync()
        {
            if (device != null)
            {
                GattDeviceServicesResult result = await device.GetGattServicesAsync(BluetoothCacheMode.Uncached);

                Thread.Sleep(1000);

                if (result != null)
                {
                    // add services
                    System.Threading.Thread.Sleep(350);

                    var services = result.Services.ToList();

                    Thread.Sleep(150);
                
                    // Use a loop to access each GATT service that is associated with a GATT characteristic of interest
                    foreach (Gatt.GattConst gattConst in Gatt.Consts)
                    {
                        var container = new GattServiceContainer();
                        container.ServiceType = gattConst.Type;
                        container.Service = services.FirstOrDefault(x => x.Uuid == gattConst.ServiceId);
                        if (container.Service != null)
                        {
                            var characteristicResult = await container.Service.GetCharacteristicsAsync();
                            // The information service is read first and kept without subscribing,
                            // even when its characteristic is missing.
                            if (container.ServiceType == GattServiceType.DongleInformationsService)
                            {
                                await HandleDongleInformationServiceCharacteristicsAsync(characteristicResult.Characteristics);
                                container.Characteristics = characteristicResult.Characteristics.FirstOrDefault(x => x.Uuid == gattConst.CharacteristicId);
                                this.gattServices.Add(container);
                            }
                            else
                            {
                                Thread.Sleep(250);
                                container.Characteristics = characteristicResult.Characteristics.FirstOrDefault(x => x.Uuid == gattConst.CharacteristicId);
                                if (container.Characteristics != null)
                                {
                                    // Subscribe
                                    switch (container.ServiceType)
                                    {
                                        // The protobuf and authorization characteristics share one
                                        // reply handler; the firmware characteristics go to their
                                        // services, which subscribe their own handlers.
                                        case GattServiceType.ProtoBuffGattService:
                                            container.Characteristics.ValueChanged += ProtoBuffGattCharacteristic_ValueChanged;
                                            break;
                                        case GattServiceType.AuthorizationManagementService:
                                            container.Characteristics.ValueChanged += ProtoBuffGattCharacteristic_ValueChanged;
                                            break;
                                        case GattServiceType.DongleFirmwareService:
                                            BluetoothFirmwareService.SetCharacteristics(container.Characteristics);
                                            break;
                                        case GattServiceType.ESCPentheonFirmwareService:
                                            EscFirmwareService.SetCharacteristics(container.Characteristics);
                                            break;
                                    }


                                    // Enabling notifications in the descriptor is what makes the
                                    // device send them; without it none of the handlers would run.
                                    await container.Characteristics.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
                                    Thread.Sleep(150);
                                    this.gattServices.Add(container);
                                    Log.Logger.Information(string.Format("Gatt service {0} added.", container.ServiceType));
                                }
                                else
                                {
                                    Log.Logger.Information("No gattCharacteristics loaded");
                                }
                            }
                        }
                        else
                        {
                            Log.Logger.Information(string.Format("Failed to load GattService UID: {0}", gattConst.CharacteristicId));
                        }
                    }
                }
                else
                {
                    Log.Logger.Information("No Gattservices found");
                }
            }
        }

        /// <summary>
        /// Reads serial number and firmware revision as UTF-8 text and raises
        /// OnBluetoothFirmwareRead with both.
        /// </summary>
        private async Task HandleDongleInformationServiceCharacteristicsAsync(IReadOnlyList<GattCharacteristic> characteristics)
        {
            GattReadResult serialResult = await characteristics.FirstOrDefault(x => x.Uuid == Gatt.DongleInformationGattSerialNumber).ReadValueAsync();
            string serialNumber = ReadBufferData(serialResult.Value);
            Serilog.Log.Logger.Information("Dongle Serial number is " + serialNumber);

            GattReadResult firmwareVersionResult = await characteristics.FirstOrDefault(x => x.Uuid == Gatt.DongleInformationGattFirmwareVersion).ReadValueAsync();
            string firmwareVersion = ReadBufferData(firmwareVersionResult.Value);
            Serilog.Log.Logger.Information("Dongle Firmware version number is " + firmwareVersion);
            BluetoothFirmwareReadEventHandler(new FirmwareEventArgs() { SerialNumber = serialNumber, FirmwareVersion = firmwareVersion });        
        }

        /// <summary>
        /// Decodes the buffer's bytes as UTF-8 as they are, with nothing trimmed.
        /// </summary>
        private string ReadBufferData(IBuffer buffer)
        {
            var reader = DataReader.FromBuffer(buffer);
            byte[] input = new byte[buffer.Length];
            reader.ReadBytes(input);
            return Encoding.UTF8.GetString(input);
        }

     
        /// <summary>
        /// Frames the message and writes it; the result is whether the write reported Success. Any
        /// exception, including a missing service, is logged and retried after 1 s. Starting from
        /// attempt 0, failures at attempts 0 to 4 retry, so the sixth failing try rethrows and
        /// resets the counter.
        /// </summary>
        public async Task<bool> SendMessageAsync(Msg msg)
        {
            while (true)
            {
                try
                {
                    //send
                    var writer = new DataWriter();
                    // Framing and the writer are rebuilt each try, because DetachBuffer hands the
                    // written bytes out.
                    byte[] data = GenerateProtoMessage(msg);
                    writer.WriteBytes(data);
                    GattCommunicationStatus status;
                    if (msg.Command == Msg.Cmd.Ble)
                        status = await gattServices.AuthorizationManagementService.Characteristics.WriteValueAsync(writer.DetachBuffer());
                    else
                    {
                        // A missing service is only logged here; the write below then throws and
                        // goes through the retry path.
                        if (gattServices.ProtoBuffGattService == null)
                        {
                            Serilog.Log.Logger.Information("GattChar is null");
                        }
                        status = await gattServices.ProtoBuffGattService.Characteristics.WriteValueAsync(writer.DetachBuffer());
                    }
                    attempt = 0;
                    return status == GattCommunicationStatus.Success;
                }
                catch (System.Exception e)
                {
                    Log.Logger.Error(e, "Failed to send message");

                    if (attempt < 5)
                    {
                        attempt++;
                        await Task.Delay(System.TimeSpan.FromSeconds(1));
                    }
                    else
                    {
                        attempt = 0;
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Drops the 2-byte header and the last 4 bytes and deserializes the rest into a new Msg: a
        /// 16-byte frame yields its 10-byte body. Failures are logged and rethrown.
        /// </summary>
        private Msg ReadValues(IBuffer characteristicValue)
        {
            try
            {
                CryptographicBuffer.CopyToByteArray(characteristicValue, out byte[] buffer);
                var bytes = buffer.Skip(2); // Remove [0]size and [1]delimiter (always 0x01), [2].. , copy to array
                var body = bytes.Take(bytes.Count() - 4); // strip the 4 bytes of CRC on the end
                var bytesAsArray = body.ToArray();
                var message = new Msg();
                using (var stream = new MemoryStream(bytesAsArray))
                {
                    ProtoBuf.Serializer.Deserialize<Msg>(stream, message);
                }
                return message;
            }
            catch (System.Exception e) { Log.Logger.Error(e, "Failed to read message"); throw; }
        }

        /// <summary>
        /// Frame layout: length byte, 0x01, serialized body, CRC-32 of the body. A 10-byte body
        /// gives length 14 (0x0E) and a 16-byte frame. The length byte keeps only the low 8 bits of
        /// body length + 4.
        /// </summary>
        private byte[] GenerateProtoMessage(Msg msg)
        {
            byte[] buffer;
            using (MemoryStream stream = new MemoryStream())
            {
                ProtoBuf.Serializer.Serialize(stream, msg);
                buffer = stream.ToArray();
            }

            byte length = (byte)(buffer.Length + 4);

            List<byte> messageBuffer = new List<byte>() { length, 0x01 };
            messageBuffer.AddRange(buffer);
            // The checksum covers the body only and is written in the host's byte order by
            // BitConverter.
            byte[] crc32Bytes = BitConverter.GetBytes(Crc32Algorithm.Compute(buffer));
            messageBuffer.AddRange(crc32Bytes);

            return messageBuffer.ToArray();
        }

        /// <summary>
        /// Version 2 and the given seqnum; replies carry the seqnum back, and the reply handler
        /// tests it, e.g. 0 for the configuration init.
        /// </summary>
        public Msg GetMessage(Msg.Cmd command, uint seqnum = 0)
        {
            return new Msg
            {
                Command = command,
                Seqnum = seqnum,
                Version = 2
            };
        }

        public Msg GetMessage(Msg.Cmd command, Data data, uint seqnum = 0)
        {
            Msg msg = GetMessage(command, seqnum);
            msg.Datas.Add(data);
            return msg;
        }

        /// <summary>
        /// The variant may stay null, as in the Get requests, which only name the item.
        /// </summary>
        public Data GetData(Data.Item item, Variant variant = null)
        {
            return new Data
            {
                item = item,
                Variant = variant
            };
        }
        /// <summary>
        /// Get and Action replies raise OnRead, Ble replies OnAuthRead and Boot replies OnEscBoot.
        /// Set replies only set configuration flags by seqnum, and other commands are dropped.
        /// Errors are logged and rethrown on the notification callback.
        /// </summary>
        private void ProtoBuffGattCharacteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            try
            {
                    Msg msg = ReadValues(args.CharacteristicValue);
                    if (msg.Command == Msg.Cmd.Get || msg.Command == Msg.Cmd.Action)
                    {
                        ReadEventHandler(new BluetoothMessageEventArgs() { Message = msg });
                    }
                    else if (msg.Command == Msg.Cmd.Ble)
                    {
                        AuthEventHandler(new BluetoothMessageEventArgs() { Message = msg });
                    }
                    else if (msg.Command == Msg.Cmd.Boot)
                    {
                        BootEventHandler(new BluetoothMessageEventArgs() { Message = msg });
                    } else if(msg.Command == Msg.Cmd.Set)
                    {
                    // Both checks run, so a Set reply whose seqnum matches either value sets its
                    // flag.
                    if (msg.Seqnum == (uint)Data.Item.SettingConfigurationKey)
                        {
                            configurationFinished = true;
                        }
                    if (msg.Seqnum == 0)
                        {
                        configurationInitialized = true;
                        }
                    }
            }
            catch (System.Exception e) { Log.Logger.Error(e, "Failed to read data"); throw; }
        }
        /// <summary>
        /// Sends five Get requests, an ESC firmware version action and a configuration key Get in
        /// order; the answers arrive later through OnRead. Only the first request carries a seqnum.
        /// The status request is sent only if all seven writes reported success, and the result is
        /// then its own.
        /// </summary>
        public async Task<bool> InitCredentialLoading()
        {
            loadingCredentials = true;
            Msg msg = GetMessage(Msg.Cmd.Get);
            Data data = GetData(Data.Item.SettingEscSerialNumber);
            msg.Seqnum = (uint)Data.Item.SettingEscSerialNumber;
            msg.Datas.Add(data);
            var result = await SendMessageAsync(msg);
            Log.Logger.Information("Sent message - SettingEscSerialNumber");
            msg = GetMessage(Msg.Cmd.Get);
            data = GetData(Data.Item.SettingToolSerial);
            msg.Datas.Add(data);
            // &= on bool evaluates both sides, so every request is sent even after one fails.
            result &= await SendMessageAsync(msg);
            Log.Logger.Information("Sent message - SettingToolSerial");
            msg = GetMessage(Msg.Cmd.Get);
            data = GetData(Data.Item.SettingToolRevision);
            msg.Datas.Add(data);
            result &= await SendMessageAsync(msg);
            Log.Logger.Information("Sent message - SettingToolRevision");
            msg = GetMessage(Msg.Cmd.Get);
            data = GetData(Data.Item.SettingToolArticle);
            msg.Datas.Add(data);
            result &= await SendMessageAsync(msg);
            Log.Logger.Information("Sent message - SettingToolArticle");
            msg = GetMessage(Msg.Cmd.Get);
            data = GetData(Data.Item.SettingToolModelName);
            msg.Datas.Add(data);
            result &= await SendMessageAsync(msg);
            Log.Logger.Information("Sent message - SettingToolModelName");
            msg = GetMessage(Msg.Cmd.Action);
            data = GetData(Data.Item.ActionGetEscFirmwareVersion);
            msg.Datas.Add(data);
            bool resultEscFirmwareVersion = await SendMessageAsync(msg);
            Log.Logger.Information("Sent message - ActionGetEscFirmwareVersion");
            msg = GetMessage(Msg.Cmd.Get);
            data = GetData(Data.Item.SettingConfigurationKey);
            msg.Datas.Add(data);
            bool resultConfKey = await SendMessageAsync(msg);
            Log.Logger.Information("Sent message - SettingConfigurationKey");

            result = result && resultConfKey && resultEscFirmwareVersion;
            if (result)
                result = await SendDongleStatusRequestMessage();
            return result;
        }

        /// <summary>
        /// Same request as the configuration key read in InitCredentialLoading, but tagged with a
        /// MessageContext seqnum so its reply can be told apart.
        /// </summary>
        public async Task<bool> GetUpdatedConfigurationKey()
        {
            Msg msg = GetMessage(Msg.Cmd.Get, (uint)MessageContext.GetUpdatedConfigurationKey);
            Data data = GetData(Data.Item.SettingConfigurationKey);

            msg.Datas.Add(data);
            return await SendMessageAsync(msg);
        }

        /// <summary>
        /// The token service's address: the program's setting "TokenServiceAddress", else the maker's.
        /// </summary>
        public static string TokenServiceAddress { get; set; } = System.Configuration.ConfigurationManager.AppSettings["TokenServiceAddress"] ?? "https://diagnostics-service.example/api/token";

        /// <summary>
        /// Reads the whole token file under the local data root as the bearer value and posts the
        /// address in decimal as the form field address, e.g. 0x10A posts address=266. A
        /// non-success status throws HttpRequestException; otherwise the response body text is
        /// returned.
        /// </summary>
        public static async Task<string> GetAccessTokenAsync(ulong macAddress)
        {
            Serilog.Log.Logger.Information("Retrieving Token");
            var accessDataPath = System.IO.Path.Combine(LocalDataProvider.GetRoot(), "token.txt");
            string apiUrl = TokenServiceAddress;

            using (StreamReader sr = new StreamReader(accessDataPath))
            {
                string accessData = sr.ReadToEnd();

                using (HttpClient httpClient = new HttpClient())
                {
                    var requestData = new Dictionary<string, string>
                    {
                        { "address", macAddress.ToString() }
                    };
                    var request = new HttpRequestMessage(HttpMethod.Post, apiUrl)
                    {
                        Content = new FormUrlEncodedContent(requestData),
                        Headers =
                        {
                            Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessData),
                        }
                    };

                    using (HttpResponseMessage response = await httpClient.SendAsync(request))
                    {
                        response.EnsureSuccessStatusCode();
                        // Read response as a string.
                        using (StreamReader reader = new StreamReader(await response.Content.ReadAsStreamAsync(), Encoding.UTF8))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs the init handshake, then writes article, revision, serial, model and ESC serial one
        /// at a time with 500 ms after each. A failed write skips the rest and returns false. An
        /// init timeout throws out of this method. Finally the configuration is finalized with
        /// DeviceId.
        /// </summary>
        public async Task<bool> TryWriteCredentials(Credentials credentials)
        {
            bool finalizeResult = false;
            bool result = false;
            var initResult = await SendDefaultConfigurationInitMessage();

            if (!initResult)
            {
                return false;
            }

            {
                Msg msg = GetMessage(Msg.Cmd.Set);
                Data data = GetData(Data.Item.SettingToolArticle, new Variant() { Str = credentials.ArticleNumber });
                msg.Datas.Add(data);
                result = await SendMessageAsync(msg);
                await Task.Delay(System.TimeSpan.FromMilliseconds(500));   // Time to process
                Serilog.Log.Logger.Information("Tool Article number set");
            }
            if (result)
            {
                Data data = GetData(Data.Item.SettingToolRevision, new Variant() { Str = credentials.RevisionNumber });
                Msg msg = GetMessage(Msg.Cmd.Set);
                msg.Datas.Add(data);
                result = await SendMessageAsync(msg);
                await Task.Delay(System.TimeSpan.FromMilliseconds(500));  // Time to process
                Serilog.Log.Logger.Information("Tool Revision number set");
            }

            if (result)
            {
                Data data = GetData(Data.Item.SettingToolSerial, new Variant() { Str = credentials.SerialNumber });
                Msg msg = GetMessage(Msg.Cmd.Set);
                msg.Datas.Add(data);
                result = await SendMessageAsync(msg);
                await Task.Delay(System.TimeSpan.FromMilliseconds(500));  // Time to process
                Serilog.Log.Logger.Information("Tool Serial number set");
            }
            if (result)
            {
                Data data = GetData(Data.Item.SettingToolModelName, new Variant() { Str = credentials.Model });
                Msg msg = GetMessage(Msg.Cmd.Set);
                msg.Datas.Add(data);
                result = await SendMessageAsync(msg);
                await Task.Delay(System.TimeSpan.FromMilliseconds(500));  // Time to process
                Serilog.Log.Logger.Information("Tool Mode name number set");
            }
            if (result)
            {
                Data data = GetData(Data.Item.SettingEscSerialNumber, new Variant() { Str = credentials.EscSerialNumber });
                // Only this write carries a seqnum, the item's own value.
                Msg msg = GetMessage(Msg.Cmd.Set, (uint)Data.Item.SettingEscSerialNumber);
                msg.Datas.Add(data);
                result = await SendMessageAsync(msg);
                await Task.Delay(System.TimeSpan.FromMilliseconds(500));  // Time to process
                Serilog.Log.Logger.Information("ESC Serial number set");
            }
            if (result)
            {
                try
                {
                    // A null DeviceId throws on Value inside the try, so it is logged and false is
                    // returned, as is a finalize timeout.
                    finalizeResult = await SendConfigurationFinalizeMessage(credentials.DeviceId.Value);
                }
                catch (Exception e) { Serilog.Log.Logger.Error(e, "Failed to set ConfgurationKey"); }
                return finalizeResult;
            }
            return false;

        }
        /// <summary>
        /// Sends the configuration key as a Set and waits for its reply. The write result is
        /// ignored. A timeout throws; success adds a 4 s pause before returning true.
        /// </summary>
        public async Task<bool> SendConfigurationFinalizeMessage(uint configId = 0x01)
        {
            bool timedOut = false;
            Data data = GetData(Data.Item.SettingConfigurationKey, new Variant() { I = (int)configId });
            Msg msg = GetMessage(Msg.Cmd.Set, data);
            msg.Seqnum = (uint)Data.Item.SettingConfigurationKey;
            // Cleared before sending, so an earlier reply does not end this wait.
            configurationFinished = false;
            await SendMessageAsync(msg);
            lock (syncObject)
            {
                // Wait 1s, max 10s until writeconfig message is recieved 
                int i = 0;
                // Blocks the calling thread while holding syncObject, checking once per second for
                // up to 10 s; the notification handler sets the flag without the lock.
                while (!configurationFinished && !timedOut)
                {
                    Thread.Sleep(System.TimeSpan.FromSeconds(1));
                    i++;
                    if (i >= 10) timedOut = true;
                }
                configurationFinished = false; // reset flag
            }

            if (timedOut)
            {
                Log.Logger.Error("Configuration finalization timed out.");
                throw new Exception("Configuration finalization timed out.");
            }

            await Task.Delay(System.TimeSpan.FromSeconds(4));

            Log.Logger.Information("Configuration update finished including 4 second wait.");
            return true;
        }

        /// <summary>
        /// Same handshake as finalizing, but with configuration id 0 and seqnum 0, waiting on
        /// configurationInitialized.
        /// </summary>
        public async Task<bool> SendDefaultConfigurationInitMessage()
        {
            Log.Logger.Information("Start of Default Configuration Init message");
            bool timedOut = false;
            uint configId = 0;
            Data data = GetData(Data.Item.SettingConfigurationKey, new Variant() { I = (int)configId });
            Msg msg = GetMessage(Msg.Cmd.Set, data);
            msg.Seqnum = 0;
            configurationInitialized = false;
            await SendMessageAsync(msg);
            lock (syncObject)
            {
                // Wait 1s, max 10s until writeconfig message is recieved 
                int i = 0;
                while (!configurationInitialized && !timedOut)
                {
                    Thread.Sleep(System.TimeSpan.FromSeconds(1));
                    i++;
                    if (i >= 10) timedOut = true;
                }
                configurationInitialized = false; // reset flag
            }

            if (timedOut)
            {
                Log.Logger.Error("Configuration initialization timed out.");
                throw new Exception("Configuration initialization timed out.");
            }

            await Task.Delay(System.TimeSpan.FromSeconds(4));

            Log.Logger.Information("End of Default Configuration Init message including 4 second wait");
            return true;
        }

        /// <summary>
        /// Boot message with ActionFirmwareUpdateEsc set to 1 and that item as seqnum; the reply is
        /// raised as OnEscBoot.
        /// </summary>
        public async Task<bool> SendStartEscFirmwareUpdateMessage()
        {
            Log.Logger.Information("Start of ESC Firmware update");
            Data data = GetData(Data.Item.ActionFirmwareUpdateEsc, new Variant() { U = 1 });
            Msg msg = GetMessage(Msg.Cmd.Boot, data);
            msg.Seqnum = (uint)Data.Item.ActionFirmwareUpdateEsc;
            return await SendMessageAsync(msg);
        }
        /// <summary>
        /// Same item set to 0, with seqnum 0.
        /// </summary>
        public async Task<bool> SendFinishEscFirmwareUpdateMessage()
        {
            Data data = GetData(Data.Item.ActionFirmwareUpdateEsc, new Variant() { U = 0 });
            Msg msg = GetMessage(Msg.Cmd.Boot, data);
            return await SendMessageAsync(msg);
        }
        /// <summary>
        /// Sends ActionFirmwareUpdateEsc with the OperationalStatus value and uses that value as
        /// seqnum as well.
        /// </summary>
        public async Task<bool> SendDongleStatusRequestMessage()
        {
            Data data = GetData(Data.Item.ActionFirmwareUpdateEsc, new Variant() { U = (uint)DongleNanoPbCommandType.OperationalStatus });
            Msg msg = GetMessage(Msg.Cmd.Boot, data);
            msg.Seqnum = (uint)DongleNanoPbCommandType.OperationalStatus;
            return await SendMessageAsync(msg);
        }

        /// <summary>
        /// Writes the 4 bytes of the int 0x2A29 in host order to the information characteristic. A
        /// missing service is logged, then the write throws and the error is logged and rethrown.
        /// </summary>
        public async Task GetBluetoothDongleCredentials()
        {
            try
            {
                var writer = new DataWriter();
                writer.WriteBytes(System.BitConverter.GetBytes(0x2A29));
                if (gattServices.DongleInformationsService == null)
                {
                    Serilog.Log.Logger.Information("GattChar is null");
                }
                await gattServices.DongleInformationsService.Characteristics.WriteValueAsync(writer.DetachBuffer());
            }
            catch (System.Exception e)
            {
                Log.Logger.Error(e, "Failed to send message");
                throw;
            }
        }

        /// <summary>
        /// Each raiser fetches its key's delegate and invokes it when present; typed args pass
        /// through EventHandler, so subscribers cast them.
        /// </summary>
        private void DeviceFoundEventHandler(BluetoothEventArgs e)
        {
            var handler = (EventHandler)this.eventHandlers[deviceFoundEventKey];
            handler?.Invoke(this, e);
        }
        public event EventHandler DeviceFound
        {
            add => this.eventHandlers.AddHandler(deviceFoundEventKey, value);
            remove => this.eventHandlers.RemoveHandler(deviceFoundEventKey, value);
        }

        private void ConnectedEventHandler(BluetoothEventArgs e)
        {
            var handler = (EventHandler)this.eventHandlers[connectedEventKey];
            handler?.Invoke(this, e);
        }
        public event EventHandler Connected
        {
            add => this.eventHandlers.AddHandler(connectedEventKey, value);
            remove => this.eventHandlers.RemoveHandler(connectedEventKey, value);
        }

        private void DisconnectedEventHandler(BluetoothEventArgs e)
        {
            var handler = (EventHandler)this.eventHandlers[disconnectedEventKey];
            handler?.Invoke(this, e);
        }
        public event EventHandler Disconnected
        {
            add => this.eventHandlers.AddHandler(disconnectedEventKey, value);
            remove => this.eventHandlers.RemoveHandler(disconnectedEventKey, value);
        }

        private void ReadEventHandler(BluetoothMessageEventArgs e)
        {
            var handler = (EventHandler)this.eventHandlers[readEventKey];
            handler?.Invoke(this, e);
        }

        private void AuthEventHandler(BluetoothMessageEventArgs e)
        {
            var handler = (EventHandler)this.eventHandlers[authEventKey];
            handler?.Invoke(this, e);
        }

        private void BootEventHandler(BluetoothMessageEventArgs e)
        {
            var handler = (EventHandler)this.eventHandlers[escBootEventKey];
            handler?.Invoke(this, e);
        }

        public event EventHandler OnRead
        {
            add => this.eventHandlers.AddHandler(readEventKey, value);
            remove => this.eventHandlers.RemoveHandler(readEventKey, value);
        }

        public event EventHandler OnAuthRead
        {
            add => this.eventHandlers.AddHandler(authEventKey, value);
            remove => this.eventHandlers.RemoveHandler(authEventKey, value);
        }

        public event EventHandler OnEscBoot
        {
            add => this.eventHandlers.AddHandler(escBootEventKey, value);
            remove => this.eventHandlers.RemoveHandler(escBootEventKey, value);
        }

        private void BluetoothFirmwareReadEventHandler(FirmwareEventArgs e)
        {
            var handler = (EventHandler)this.eventHandlers[bluetoothFirmwareReadEventKey];
            handler?.Invoke(this, e);
        }

        public event EventHandler OnBluetoothFirmwareRead
        {
            add => this.eventHandlers.AddHandler(bluetoothFirmwareReadEventKey, value);
            remove => this.eventHandlers.RemoveHandler(bluetoothFirmwareReadEventKey, value);
        }
    }
}
