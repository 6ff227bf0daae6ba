/*
 * Runs a firmware image upload to the connected device over one GATT characteristic, driven
 * entirely by the device's replies. InitializeFirmwareUpdate loads the image and asks for the
 * image list. DongleFirmwareCharacteristics_ValueChanged reassembles each reply, decodes it as
 * CBOR and routes it by its JSON fields. From there it erases, sends the next chunk through
 * StartUploadingImage, finishes, resets or confirms. The flags isUpdatingDongleFirmware,
 * isErasingDongleFirmware and isFinalizing, the stored hash and the reassembly buffer carry state
 * between notifications, and ResetFirmwareUpdateValues clears them. A second path writes a boot
 * command and folds file words into a 16-byte buffer; Observer_DataReceived raises the reset event
 * after that path calls Finish.
 */
using Branelia.DiagnosticTool.Bluetooth.BluetoothFirmware.Model;
using Branelia.DiagnosticTool.Essentials;
using Newtonsoft.Json;
using PeterO.Cbor;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;

namespace Branelia.DiagnosticTool.Bluetooth.BluetoothFirmware
{
    public class BluetoothFirmwareService
    {
        /// <summary>
        /// Image bytes per upload command; StartUploadingImage also derives the one-byte sequence
        /// from offset / PayloadSize, so offset 400 is chunk 2.
        /// </summary>
        private const int PayloadSize = 200;

        /// <summary>
        /// Hash of the slot 1 image, taken from an image list and sent with the upload-finish
        /// command. A later list showing this hash in slot 0 leads to the confirm step.
        /// </summary>
        private byte[] hashOfUpdatingDongle;
        /// <summary>
        /// The whole image in memory; it must be loaded before the first offset reply, since every
        /// chunk is sliced from it and its length is reported as the total.
        /// </summary>
        private byte[] dongleFirmwareBytes;
        /// <summary>
        /// True from the first chunk until confirm or a reset of the values; it selects the branch
        /// an image list reply takes.
        /// </summary>
        private bool isUpdatingDongleFirmware;
        /// <summary>
        /// Marks a sent erase, so the next rc 0 reply without offset or images requests a new image
        /// list.
        /// </summary>
        private bool isErasingDongleFirmware;
        /// <summary>
        /// Set when the confirm is sent, so the image list answering it is skipped once instead of
        /// starting another round.
        /// </summary>
        private bool isFinalizing;

        /// <summary>
        /// Body of a reply split over several notifications; an empty list means the next
        /// notification starts a new reply with its header.
        /// </summary>
        private List<byte> bluetoothMessageBytes = new List<byte>();
        private int bluetoothMessageSize;
        #region Bluetooth Firmware Update Event

        /// <summary>
        /// Subscribers per event key: each event's add and remove touch only its own key, and the
        /// raise methods call the combined delegate only when one exists.
        /// </summary>
        protected EventHandlerList eventHandlers = new EventHandlerList();

        private static readonly object startUpdateEventKey = new object();
        private static readonly object progressUpdateEventKey = new object();
        private static readonly object finishUpdateEventKey = new object();
        private static readonly object updateErrorEventKey = new object();
        private static readonly object eraseUpdateEventKey = new object();
        private static readonly object resetEventKey = new object();

        void EraseUpdateEventHandler()
        {
            var handler = (EventHandler)eventHandlers[eraseUpdateEventKey];

            if(handler != null)
            {
                handler.Invoke(this, null);
            }
        }

        public event EventHandler OnEraseUpdate
        {
            add { eventHandlers.AddHandler(eraseUpdateEventKey, value); }
            remove { eventHandlers.RemoveHandler(eraseUpdateEventKey, value); }
        }

        void StartUpdateEventHandler()
        {
            var handler = (EventHandler)eventHandlers[startUpdateEventKey];

            if(handler != null)
            {
                handler.Invoke(this, null);
            }
        }

        public event EventHandler OnStartUpdate
        {
            add { eventHandlers.AddHandler(startUpdateEventKey, value); }
            remove { eventHandlers.RemoveHandler(startUpdateEventKey, value); }
        }

        void ProgressUpdateEventHandler(BluetoothFirmwareProgressEventArgs e)
        {
            var handler = (EventHandler)eventHandlers[progressUpdateEventKey];

            if(handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler OnProgressUpdate
        {
            add { eventHandlers.AddHandler(progressUpdateEventKey, value); }
            remove { eventHandlers.RemoveHandler(progressUpdateEventKey, value); }
        }

        void FinishUpdateEventHandler()
        {
            var handler = (EventHandler)eventHandlers[finishUpdateEventKey];

            if(handler != null)
            {
                handler.Invoke(this, null);
            }
        }

        public event EventHandler OnFinishUpdate
        {
            add { eventHandlers.AddHandler(finishUpdateEventKey, value); }
            remove { eventHandlers.RemoveHandler(finishUpdateEventKey, value); }
        }

        void UpdateErrorEventHandler(BluetoothFirmwareStatusEventArgs e)
        {
            var handler = (EventHandler)eventHandlers[updateErrorEventKey];

            if(handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler OnUpdateError
        {
            add { eventHandlers.AddHandler(updateErrorEventKey, value); }
            remove { eventHandlers.RemoveHandler(updateErrorEventKey, value); }
        }

        /// <summary>
        /// Raised after an empty reply and a 5 s wait, and by Observer_DataReceived after Finish;
        /// BluetoothService subscribes in its constructor to pair again and resume.
        /// </summary>
        void ResetKeyEventHandler()
        {
            var handler = (EventHandler)eventHandlers[resetEventKey];

            if(handler != null)
            {
                handler.Invoke(this, null);
            }
        }

        public event EventHandler OnReset
        {
            add { eventHandlers.AddHandler(resetEventKey, value); }
            remove { eventHandlers.RemoveHandler(resetEventKey, value); }
        }

        #endregion Bluetooth Firmware Update Event

        public GattCharacteristic Characteristics { get; set; }

        public string CurrentFirmwareVersion { get; set; }

        /// <summary>
        /// The CBOR reply handler and Observer_DataReceived both subscribe to this characteristic,
        /// so every notification reaches both. The container built here is what LoadBootButtonAsync
        /// writes through; until this runs, that method throws.
        /// </summary>
        public void SetCharacteristics(GattCharacteristic characteristics)
        {
            Characteristics = characteristics;
            Characteristics.ValueChanged += DongleFirmwareCharacteristics_ValueChanged;

            _gattService = new Bluetooth.Model.GattServiceContainer();
            _gattService.ServiceType = Enums.GattServiceType.DongleFirmwareService;
            _gattService.Service = characteristics.Service;
            _gattService.Characteristics = characteristics;
            characteristics.ValueChanged += Observer_DataReceived;
        }

        /// <summary>
        /// Copies the stream from its current position into memory, raises start and sends the
        /// first list request. Everything afterwards happens in the notification handler as replies
        /// arrive. Failures are logged and rethrown.
        /// </summary>
        public async Task InitializeFirmwareUpdate(Stream stream)
        {
            try
            {
                Log.Logger.Information("Start of Initialize Bluetooth Firmware update");

                using(var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    dongleFirmwareBytes = ms.ToArray();
                }

                StartUpdateEventHandler();

                var bytesToWrite = BluetoothFirmwareCommands.ListImages();
                await SendMessage(bytesToWrite);
            }
            catch(Exception e)
            {
                Log.Logger.Error(e, "Failed to initialize ESC firmware update");
                throw;
            }
        }

        /// <summary>
        /// Requests a new image list while keeping the loaded image and current flags, so that list
        /// decides where the update resumes after the device has been paired again.
        /// </summary>
        public async Task ContinueFirmwareUpdate()
        {
            try
            {
                Log.Logger.Information("Continuing Bluetooth Firmware update");

                var bytesToWrite = BluetoothFirmwareCommands.ListImages();
                await SendMessage(bytesToWrite);
            }
            catch(Exception e)
            {
                Log.Logger.Error(e, "Failed to Continue dongle firmware update");
                throw;
            }
        }

        /// <summary>
        /// The first notification of a reply carries an 8-byte header with the body length at bytes
        /// 2 and 3, big-endian. Example: length bytes 0x01 0x2C give 300. A first notification with
        /// 200 body bytes only buffers them; a second with 100 more completes the body, which is
        /// then decoded and routed. Being async void, the method catches every failure below and
        /// turns it into an error event.
        /// </summary>
        private async void DongleFirmwareCharacteristics_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            try
            {
                var reader = DataReader.FromBuffer(args.CharacteristicValue);
                var data = new byte[args.CharacteristicValue.Length];
                reader.ReadBytes(data);

                if(bluetoothMessageBytes.Count == 0)
                {
                    var bytes = data.Skip(8);

                    var messageSizeBytes = data
                        .Skip(2)
                        .Take(2)
                        .ToArray();

                    // Reversing the two bytes on a little-endian host makes ToInt16 read them in
                    // the big-endian wire order.
                    if(BitConverter.IsLittleEndian)
                    {
                        messageSizeBytes = messageSizeBytes.Reverse().ToArray();
                    }

                    bluetoothMessageSize = BitConverter.ToInt16(messageSizeBytes, 0);

                    bluetoothMessageBytes.AddRange(bytes);
                }
                else
                {
                    bluetoothMessageBytes.AddRange(data);
                }

                // If the declared length exceeds what arrived, wait for further notifications; the
                // buffer is only decoded once the whole body has arrived.
                if(bluetoothMessageSize > bluetoothMessageBytes.Count)
                {
                    return;
                }

                // Reached once the buffer holds at least the declared length; clearing it right
                // after decoding makes the next notification be read as a header.
                var cborObject = CBORObject.DecodeFromBytes(bluetoothMessageBytes.ToArray());
                var cborJsonString = cborObject.ToJSONString();
                bluetoothMessageBytes.Clear();

                dynamic cborData = JsonConvert.DeserializeObject(cborJsonString);
                // An rc 0 reply with a positive offset acknowledges the stored bytes, and the
                // offset is where the next chunk starts: off 400 sends image bytes 400 to 599 with
                // sequence 2.
                if(cborData.off != null && cborData.off > 0 && cborData.rc == 0)
                {
                    await StartUploadingImage((int)cborData.off);
                }
                else if(cborData.images != null)
                {
                    // An image list reply: skipped once after a confirm, otherwise slot 1
                    // occupancy and isUpdatingDongleFirmware choose one of three branches.
                    if(isFinalizing)
                    {
                        isFinalizing = false;
                        return;
                    }

                    var firmwareRoot = cborObject.ToObject<BluetoothFirmwareRoot>();
                    var hasSecondSlotImage = firmwareRoot.Images.Any(x => x.Slot == 1);

                    // Slot 1 is occupied but no upload runs, so the slot is erased first; the rc 0
                    // answer triggers a new list, which with slot 1 empty reaches the branch
                    // starting the upload.
                    if(!isUpdatingDongleFirmware & hasSecondSlotImage && !isFinalizing)
                    {
                        // Set before the erase is sent, so the rc 0 reply to the erase is routed to
                        // the branch that lists images again even when it arrives before the write
                        // completes.
                        isErasingDongleFirmware = true;
                        await SendMessage(BluetoothFirmwareCommands.EraseImage());
                        EraseUpdateEventHandler();
                    }
                    else if(isUpdatingDongleFirmware & hasSecondSlotImage)
                    {
                        var hashStr = string.Empty;
                        if(hashOfUpdatingDongle != null)
                        {
                            hashStr = BitConverter.ToString(hashOfUpdatingDongle);
                        }

                        // Slot 0 now holds the image whose hash was sent, so it runs: confirm it,
                        // raise finish and clear the upload state. isFinalizing is set before the
                        // write so the list answering the confirm is skipped.
                        if(firmwareRoot.Images.Any(x => x.Slot == 0 && BitConverter.ToString(x.Hash) == hashStr))
                        {
                            isFinalizing = true;
                            await SendMessage(BluetoothFirmwareCommands.ConfirmImage());
                            FinishUpdateEventHandler();
                            isUpdatingDongleFirmware = false;
                            hashOfUpdatingDongle = null;
                        }
                        else if(firmwareRoot.Images.Any(x => x.Slot == 1 && x.Pending))
                        {
                            // Slot 1 is already marked pending, so a reset is requested.
                            await SendMessage(BluetoothFirmwareCommands.Reset());
                        }
                        else
                        {
                            // Otherwise the upload has just ended: slot 1's hash is kept and sent
                            // with the finish command, and a later list is matched against it.
                            hashOfUpdatingDongle = firmwareRoot.Images.First(x => x.Slot == 1).Hash;
                            await SendMessage(BluetoothFirmwareCommands.UploadFinishImage(hashOfUpdatingDongle));
                        }
                    }
                    else
                    {
                        // No upload and slot 1 empty: clear all state and send the first chunk at
                        // offset 0 with the image size.
                        ResetFirmwareUpdateValues();
                        isUpdatingDongleFirmware = true;
                        await StartUploadingImage(0);
                    }
                }
                else if(cborData.rc != null && cborData.rc != 0)
                {
                    // A nonzero rc on any reply that is neither an offset nor an image list
                    // reports the code and clears the state, so the next list starts over.
                    UpdateErrorEventHandler(new BluetoothFirmwareStatusEventArgs
                    {
                        Rc = cborData.rc
                    });
                    ResetFirmwareUpdateValues();
                }
                else if(isErasingDongleFirmware && cborData.rc != null && cborData.rc == 0)
                {
                    isErasingDongleFirmware = false;
                    await SendMessage(BluetoothFirmwareCommands.ListImages());
                }
                else if(cborJsonString == "{}")
                {
                    // An empty map is treated as the device going away: after 5 s the reset event
                    // asks the subscriber to reconnect.
                    await Task.Delay(TimeSpan.FromMilliseconds(5000));
                    ResetKeyEventHandler();
                }
                else
                {
                    // Any other reply shape is thrown so the catch below logs it and raises an
                    // error.
                    throw new NotImplementedException("json type not handled " + cborJsonString);
                }
            }
            catch(Exception ex)
            {
                // This also drops a partly assembled reply, so the next notification is read as a
                // header.
                ResetFirmwareUpdateValues();
                Log.Logger.Error(ex, "Failed to read DongleFirmwareCharacteristics_ValueChanged");
                UpdateErrorEventHandler(new BluetoothFirmwareStatusEventArgs());
            }

            Log.Logger.Information("Completed Bluetooth Firmware update");
        }

        /// <summary>
        /// Writes with response, so the await ends once the device acknowledged the write; callers
        /// in this class do not check the returned status.
        /// </summary>
        private async Task<GattCommunicationStatus> SendMessage(byte[] bytesToWrite)
        {
            var writer = new DataWriter();

            writer.WriteBytes(bytesToWrite);
            return await Characteristics.WriteValueAsync(writer.DetachBuffer(), GattWriteOption.WriteWithResponse);
        }

        private void InitializeFileToUpload()
        {
            ResetFirmwareUpdateValues();

            isUpdatingDongleFirmware = true;
            var path = System.IO.Path.Combine(LocalDataProvider.GetRoot(), "Firmware", "Bluetooth", "dongle_branelia_hhc-FW-4.0.0-RC1_branelia_hhc-FW-4.0.0-RC1_firmwareupdate_debug.bin");

            dongleFirmwareBytes = GetFile(path);
        }

        /// <summary>
        /// Chooses the command from offset and remaining bytes. With a 450-byte image: offset 0
        /// sends bytes 0 to 199 as the start command with total 450; offset 200 sends 200 to 399
        /// with sequence 1 and reports 400 of 450; offset 400 sends 400 to 449 and reports 450;
        /// offset 450 leaves an empty chunk and a list request is sent. The first chunk raises no
        /// progress event.
        /// </summary>
        private async Task StartUploadingImage(int offset)
        {
            Log.Logger.Information("Start of Uploading Image");
            var imageChunk = dongleFirmwareBytes.Skip(offset).Take(PayloadSize).ToArray();

            byte[] bytesToWrite;

            if(imageChunk.Length == 0)
            {
                bytesToWrite = BluetoothFirmwareCommands.ListImages();
            }
            else if(offset == 0)
            {
                bytesToWrite = BluetoothFirmwareCommands.UploadStartImage(imageChunk, dongleFirmwareBytes.Length);
            }
            else
            {
                // The chunk index kept to one byte: offset 51200 is chunk 256 and gives sequence
                // 0.
                var sequence = (byte)((offset / PayloadSize) & 0xFF);
                bytesToWrite = BluetoothFirmwareCommands.UploadImage(imageChunk, offset, sequence);
                ProgressUpdateEventHandler(new BluetoothFirmwareProgressEventArgs
                {
                    Progress = offset + imageChunk.Length,

                    Total = dongleFirmwareBytes.Length
                });
            }

            await SendMessage(bytesToWrite);
            Log.Logger.Information("End of Uploading Image");
        }

        private void ResetFirmwareUpdateValues()
        {
            bluetoothMessageBytes = new List<byte>();
            isUpdatingDongleFirmware = false;
            isErasingDongleFirmware = false;
            isFinalizing = false;
            hashOfUpdatingDongle = null;
        }

        private byte[] GetFile(string path)
        {
            using(var file = File.Open(path, FileMode.Open))
            using(var ms = new MemoryStream())
            {
                file.CopyTo(ms);
                return ms.ToArray();
            }
        }

        #region Dongle firmware
        /// <summary>
        /// Running buffer reset to 0x6c at each GetCprBuffer call; only entries 0 to 3 change, one
        /// per 4-byte word of a 16-byte block.
        /// </summary>
        private byte[] cprBuf = new byte[16];
        private byte[] bootResetCmd = new byte[8];
        private const byte FIRMWARE_UID = 0x01;

        private uint payloadMaxLength = 500;
        #endregion

        private bool _finishIsCalled = false;
        private bool _finishIsSuccessful = false;
        private uint _fwSize;
        private string _firmwareFile;
        private string? _accessData;
        private int _processedBytes;


        public List<byte> CprBufList => cprBuf.ToList();
        public string? AccessData { get => _accessData; set => _accessData = value; }
        public string FirmwareFile { get => _firmwareFile; set => _firmwareFile = value; }
        public uint FwSize { get => _fwSize; set => _fwSize = value; }
        public int ProcessedBytes { get => _processedBytes; set => _processedBytes = value; }
        public bool FinishIsCalled { get => _finishIsCalled; set => _finishIsCalled = value; }
        public bool FinishIsSuccessful { get => _finishIsSuccessful; set => _finishIsSuccessful = value; }

        Bluetooth.Model.GattServiceContainer? _gattService;

        /// <summary>
        /// Clears the finish flags, records file and access data, and opens the file only to read
        /// its length into FwSize, writing the boot command while it is open. IOException, such as
        /// a missing file, is logged and rethrown. Any other exception is logged and gives false,
        /// including the OverflowException from the checked cast and the missing-container
        /// exception from LoadBootButtonAsync.
        /// </summary>
        public async Task<bool> LoadBluetoothFirmwareAsync(string? accessData, string firmwareFile)
        {
            Log.Logger.Information("Start LoadBluetoothFirmwareAsync");
            FinishIsCalled = false;
            FinishIsSuccessful = false;
            _firmwareFile = firmwareFile;
            _accessData = accessData;
            try
            {
                using (FileStream fileStream = File.Open(firmwareFile, FileMode.Open, FileAccess.Read))
                {
                    _fwSize = checked((uint)fileStream.Length);
                    ProcessedBytes = 0;

                    Log.Logger.Information("To to loadbootbutton");
                    await LoadBootButtonAsync();
                }
                return true;
            }
            catch (IOException ex)
            {
                Log.Logger.Error(ex.ToString());
                throw;
            }
            catch (Exception e)
            {
                Log.Logger.Information( e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Resets the buffer, then reads whole 16-byte blocks up to toProcess bytes and folds their
        /// four words into entries 0 to 3. With 500 bytes the loop covers 31 blocks (496 bytes) and
        /// the last 4 are left unread. Returns true after the last whole block. A short read calls
        /// Finish and returns false; a caught exception returns false without Finish.
        /// </summary>
        private async Task<bool> GetCprBuffer(Stream stream)
        {
            try
            {

                int i;
                int j;
                int cprBufIndex;
                uint processed = 0;
                uint cpr;
                uint toProcess = payloadMaxLength;

                for (i = 0; i < 16; i++)
                    cprBuf[i] = 0x6c;


                if (stream.Length < toProcess) {
                    toProcess = (uint)stream.Length;
                    Log.Logger.Information("ToProcess is minor then the stream length is");
                } 

                for (i = 0; (i + 16) <= toProcess; i += 16)
                {
                    if (processed >= toProcess)
                    {
                        bootResetCmd[0] = FIRMWARE_UID;

                        Finish();
                        return false;
                    }

                    var data = new byte[16];
                    var read = stream.Read(data, 0, 16);
                    // A short read ends the data: only the words actually read are processed.
                    if (read < 16)
                        toProcess = processed + (uint)read;

                    // Short read example: if Read returns 6, toProcess becomes processed + 6; the
                    // first word is folded and the second word's check finishes the run with
                    // false.
                    for (j = 0, cprBufIndex = 0; j < 16; j += 4, cprBufIndex++)
                    {
                        if ((processed + 4) > toProcess)
                        {
                            Finish();
                            return false;
                        }

                        // The entry becomes the top byte and word bytes 2, 1 and 0 the lower
                        // bytes; byte 3 of each word is not read.
                        cpr = cprBuf[cprBufIndex];
                        cpr <<= 8;
                        cpr += data[j + 2];
                        cpr <<= 8;
                        cpr += data[j + 1];
                        cpr <<= 8;
                        cpr += data[j + 0];

                        // After these four steps each bit i holds the parity of bits i to i + 15
                        // of the value before them.
                        cpr = cpr ^ (cpr >> 1);
                        cpr = cpr ^ (cpr >> 2);
                        cpr = cpr ^ (cpr >> 4);
                        cpr = cpr ^ (cpr >> 8);

                        // Only the low byte is kept, and it depends on bits 0 to 22, all from word
                        // bytes 0 to 2, so the old entry enters only through this xor. A word of
                        // zero bytes leaves the entry unchanged.
                        var xored = cprBuf[cprBufIndex] ^ cpr;
                        cprBuf[cprBufIndex] = (byte)xored;
                        processed += 4;
                        ProcessedBytes += 4;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Logger.Error("FW GetCPR fails E: "+e.ToString());
                return false;
            }
            return true;
        }

        private void Finish()
        {
            FinishIsCalled = true;
            FinishIsSuccessful = true;
        }

        /// <summary>
        /// Writes 8 bytes, the first FIRMWARE_UID and the rest zero, then waits 500 ms; a missing
        /// container throws to the caller, while write failures are only logged.
        /// </summary>
        private async Task LoadBootButtonAsync()
        {
            if(_gattService == null)
                throw new Exception("RLE Chrateristic error");
            try
            {
                var bytes = new byte[8];
                bytes[0] = FIRMWARE_UID;
                var result = await _gattService.Characteristics.WriteValueAsync(bytes.AsBuffer());
                Log.Logger.Information("Gatt LoadBootButton Result " + result);
                await Task.Delay(TimeSpan.FromMilliseconds(500));
            }
            catch (Exception ex){
                Log.Logger.Information("LoadBootBruttonAsync Failed"+ ex.ToString());
            }
        }
   
        /// <summary>
        /// Runs on every notification next to the CBOR handler but acts only after Finish. It
        /// raises reset once and clears FinishIsCalled, so later notifications do nothing until
        /// Finish runs again.
        /// </summary>
        private void Observer_DataReceived(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            if (FinishIsCalled)
            {
                if (FinishIsSuccessful)
                {
                    ResetKeyEventHandler();
                }
                else
                {
                    ResetKeyEventHandler();
                    Log.Logger.Information("Firmware is corrupt, not written to device");

                }
                FinishIsCalled = false;
                return;
            }


        }

        public async Task KeepAliveBootButtonAsync(int seconds)
        {
            byte[] keepAliveCmd = new byte[8];
            await _gattService.Characteristics.WriteValueAsync(keepAliveCmd.AsBuffer());
        }

        /// <summary>
        /// True only when data's first 8 bytes equal bootResetCmd: the loop stops at the first
        /// mismatch and i reaches 8 only without one. data needs 8 bytes unless a mismatch comes
        /// first, or indexing throws.
        /// </summary>
        public bool RestartedSuccessfully(byte[] data)
        {

            int i;
            for (i = 0; i < 8; i++)
            {
                if (data[i] != bootResetCmd[i])
                    break;
            }
            return i == 8;
        }
    }
}
