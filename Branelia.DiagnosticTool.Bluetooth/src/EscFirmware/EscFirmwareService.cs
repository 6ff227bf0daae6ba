using Branelia.DiagnosticTool.Bluetooth.EscFirmware.Model;
using Serilog;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;

namespace Branelia.DiagnosticTool.Bluetooth.EscFirmware
{
    public class EscFirmwareService
    {
        private const int TARGET_STATE_UNKNOWN = 0;
        private const int TARGET_STATE_APPLICATION = 1;
        private const int TARGET_STATE_BOOTLOADER = 2;

        private const string INDICATOR_PROGRAM = "ESC";
        private const string INDICATOR_PENTION = "Pention";

        private const string LINE_START_PROGRAM = "S0";

        private const string FILTER_ANY_FILE = "all files|*.*";

        private const string EXTENSION_LOG = ".csv";
        private const string FILTER_INFO_FILE = "ESC log file|*.csv|all files|*.*";
        private const string FILTER_LOG_FILE = "ESC log file|*.csv|all files|*.*";
        private const string FILTER_SREC_FILE = "ESC program file |*.hex";
        private const string FILTER_DEFAULT = "ESC program file |*.hex|all files|*.*";

        private const string EXTENSION_BACKUP = ".esc";
        private const string FILTER_BACKUP = "ESC backup file|*.esc|all files|*.*";

        private const string ITEM_SERIAL = "serial";
        private const string ITEM_VERSION = "version";
        private const string ITEM_TAMPER_PROTECT = "verify";

        private const int TIMEOUT_RESPONSE = 1500;
        private const int TIMEOUT_ERASE = 60000;
        private const int ATTEMPT_COUNT_MAX = 2;

        private const int DATA_UPDATE_PERIOD = 250;

        /// <summary>
        /// Non-"Ready" replies tolerated for one line before the update stops with an error.
        /// </summary>
        private const int MAX_ATTEMPTS = 10;

        /// <summary>
        /// Subscribers per event key; each raiser below invokes its key's delegate only when one
        /// exists.
        /// </summary>
        protected EventHandlerList eventHandlers = new EventHandlerList();
        public EscFirmwareService()
        {
            EscFirmware = new Dictionary<int, string>();
        }

        #region OnEraseUpdate

        private void EraseUpdateEventHandler() => ((EventHandler)(eventHandlers[eraseUpdateEventKey]))?.Invoke(this, null);

        private static readonly object startUpdateEventKey = new object();
        private static readonly object progressUpdateEventKey = new object();
        private static readonly object finishUpdateEventKey = new object();
        private static readonly object updateErrorEventKey = new object();
        private static readonly object eraseUpdateEventKey = new object();
        private static readonly object resetEventKey = new object();

        public event EventHandler OnEraseUpdate
        {
            add
            {
                eventHandlers.AddHandler(eraseUpdateEventKey, value);
            }
            remove
            {
                eventHandlers.RemoveHandler(eraseUpdateEventKey, value);
            }
        }
        #endregion

        #region OnStartUpdate

        private void StartUpdateEventHandler() => ((EventHandler)(eventHandlers[startUpdateEventKey]))?.Invoke(this, null);
        public event EventHandler OnStartUpdate
        {
            add
            {
                eventHandlers.AddHandler(startUpdateEventKey, value);
            }
            remove
            {
                eventHandlers.RemoveHandler(startUpdateEventKey, value);
            }
        }
        #endregion
        #region OnProgressUpdate
        private void ProgressUpdateEventHandler(EscFirmwareProgressEventArgs e) => ((EventHandler)(eventHandlers[progressUpdateEventKey]))?.Invoke(this, e);
        public event EventHandler OnProgressUpdate
        {
            add
            {
                eventHandlers.AddHandler(progressUpdateEventKey, value);
            }
            remove
            {
                eventHandlers.RemoveHandler(progressUpdateEventKey, value);
            }
        }
        #endregion
        #region OnFinishUpdate
        private void FinishUpdateEventHandler(EscFirmwareStatusEventArgs e) => ((EventHandler)(eventHandlers[finishUpdateEventKey]))?.Invoke(this, e);
        public event EventHandler OnFinishUpdate
        {
            add
            {
                eventHandlers.AddHandler(finishUpdateEventKey, value);
            }
            remove
            {
                eventHandlers.RemoveHandler(finishUpdateEventKey, value);
            }
        }

        #endregion

        #region OnUpdateError
        private void UpdateErrorEventHandler(EscFirmwareStatusEventArgs e) => ((EventHandler)(eventHandlers[updateErrorEventKey]))?.Invoke(this, e);
        public event EventHandler OnUpdateError
        {
            add
            {
                eventHandlers.AddHandler(updateErrorEventKey, value);
            }
            remove
            {
                eventHandlers.RemoveHandler(updateErrorEventKey, value);
            }
        }
        #endregion

        #region ResetKey
        private void ResetKeyEventHandler(EscFirmwareStatusEventArgs e) => ((EventHandler)(eventHandlers[resetEventKey]))?.Invoke(this, e);
        public event EventHandler OnReset
        {
            add
            {
                eventHandlers.AddHandler(resetEventKey, value);
            }
            remove
            {
                eventHandlers.RemoveHandler(resetEventKey, value);
            }
        }
        #endregion
        public GattCharacteristic Characteristics { get; set; }

        public string Version { get; set; }

        public Stream Stream { get; set; }

        private Dictionary<int, string> EscFirmware { get; set; }

        /// <summary>
        /// Index of the line to send next; advanced on each "Ready" and once more in Finalizing,
        /// and used as progress.
        /// </summary>
        private int Idx { get; set; }

        /// <summary>
        /// Non-"Ready" replies counted for the current line; reset to 0 on each "Ready".
        /// </summary>
        private int Attempt { get; set; }

        /// <summary>
        /// Decides how the next notification is read; the state is set before each write so the
        /// reply lands in the right case.
        /// </summary>
        private EscFirmwareUpdateState UpdateState { get; set; }

        /// <summary>
        /// Two handlers subscribe to the same characteristic, so each notification reaches both.
        /// </summary>
        public void SetCharacteristics(GattCharacteristic characteristics)
        {
            Characteristics = characteristics;

            Characteristics.ValueChanged += Characteristic_ValueChanged;

            _gattService = new Bluetooth.Model.GattServiceContainer();
            _gattService.ServiceType = Enums.GattServiceType.ESCPentheonFirmwareService;
            _gattService.Service = characteristics.Service;
            _gattService.Characteristics = characteristics;
            characteristics.ValueChanged += Observer_DataReceived;
        }

        /// <description>Handles the controller's response and sends the next line, the start command or reports the reset.</description>
        private async void Characteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            var reader = Windows.Storage.Streams.DataReader.FromBuffer(args.CharacteristicValue);

            var input = new byte[args.CharacteristicValue.Length];
            reader.ReadBytes(input);

            // Notifications are ASCII; line breaks are removed so the text can be compared with
            // "Ready".
            var incomingNotification = System.Text.Encoding.ASCII.GetString(input).Replace("\n", "").Replace("\r", "");

            switch (UpdateState)
            {
                case EscFirmwareUpdateState.Erasing:
                case EscFirmwareUpdateState.Updating:
                    if (incomingNotification == "Ready")
                    {
                        Attempt = 0;
                        Idx++;

                        if (UpdateState == EscFirmwareUpdateState.Erasing)
                        {
                            EraseUpdateEventHandler();
                            await Task.Delay(TimeSpan.FromSeconds(2));
                        }
                        else
                        {
                            ProgressUpdateEventHandler(new EscFirmwareProgressEventArgs { Progress = Idx, Total = EscFirmware.Count });
                        }
                    }
                    else
                    {
                        // Up to MAX_ATTEMPTS (10) non-"Ready" replies are logged and retried for
                        // one line; Attempt resets to 0 on each "Ready". The next one ends the update.
                        if (Attempt < MAX_ATTEMPTS)
                        {
                            Log.Logger.Information($"ESC responded: {incomingNotification}");
                            Attempt++;
                        }
                        else
                        {
                            // The error is raised once and the line is not sent again.
                            UpdateErrorEventHandler(new EscFirmwareStatusEventArgs
                            {
                                Version = Version,
                                Remark = $"Max amount of attempts has been reached."
                            });
                            break;
                        }
                    }

                    // "Ready" and retried replies end here, so each of those notifications
                    // triggers exactly one write.
                    await SendNextLine();

                    break;
                // Any notification, not only "Ready", counts as the answer to the last line.
                case EscFirmwareUpdateState.Finalizing:
                    Idx++;
                    ProgressUpdateEventHandler(new EscFirmwareProgressEventArgs { Progress = Idx, Total = EscFirmware.Count });

                    // Switched before the write so the reply to "go" lands in Rebooting.
                    UpdateState = EscFirmwareUpdateState.Rebooting;

                    try
                    {
                        await SendMessage("go");
                    }
                    catch (Exception ex)
                    {
                        Log.Logger.Error(ex, "Failed sending start command.");
                        UpdateErrorEventHandler(new EscFirmwareStatusEventArgs { Version = Version, Remark = "Failed sending start command." });
                    }
                    break;
                case EscFirmwareUpdateState.Rebooting:
                    // Any notification here waits 3 s, then raises reset and finish; the state
                    // stays Rebooting, so another notification raises them again.
                    await Task.Delay(TimeSpan.FromSeconds(3));

                    ResetKeyEventHandler(new EscFirmwareStatusEventArgs { Version = Version });
                    // The controller runs the new firmware: the update is finished.
                    FinishUpdateEventHandler(new EscFirmwareStatusEventArgs { Version = Version });
                    break;
            }
        }

        public async Task InitializeFirmwareUpdate(Stream stream, string version)
        {
            await ResetState();

            try
            {
                using (var reader = new StreamReader(stream))
                {
                    var i = 0;
                    while (!reader.EndOfStream)
                    {
                        // ReadLine drops line endings; SendMessage adds "\n" back when the line is
                        // sent.
                        EscFirmware.Add(i, reader.ReadLine());

                        i++;
                    }
                }

                StartUpdateEventHandler();

                await Task.Delay(TimeSpan.FromSeconds(3));

                if (await EscFirmwareIntegrityIsOk(version))
                {
                    await RemoveOldImage(version);
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Failed to initialize ESC firmware update");
                UpdateErrorEventHandler(new EscFirmwareStatusEventArgs { Version = version, Remark = "integrity check" });
            }
        }

        /// <summary>
        /// A valid file starts with an "S0" line, followed by at least one line, and every later line
        /// starts with "S2" or "S8". A file with only the header fails.
        /// </summary>
        private async Task<bool> EscFirmwareIntegrityIsOk(string version)
        {
            await Task.CompletedTask;

            try
            {
                // An empty map makes First throw, which the catch turns into the same integrity
                // error.
                var firmwareLines = EscFirmware.Values.ToList();
                var header = firmwareLines.First();

                firmwareLines.Remove(header);

                if (!header.StartsWith(LINE_START_PROGRAM) || firmwareLines.Count == 0)
                {
                    throw new Exception("TEXT_FILE_PROGRAM_INVALID");
                }

                foreach (var line in firmwareLines)
                {
                    if (!line.StartsWith("S2") && !line.StartsWith("S8"))
                    {
                        throw new Exception("TEXT_FILE_PROGRAM_INVALID");
                    }
                }
            }
            catch
            {
                UpdateErrorEventHandler(new EscFirmwareStatusEventArgs { Version = version, Remark = "integrity check" });
                return false;
            }

            Log.Logger.Information("ESC Firmware integrity is Ok");
            return true;
        }

        private async Task RemoveOldImage(string version) 
        {
            Version = version;
            try
            {
                UpdateState = EscFirmwareUpdateState.Erasing;
                await SendMessage(EscFirmware[0]);

                Log.Logger.Information("Old ESC Firmware Image Removed");
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Failed removed old firmware.");
                UpdateErrorEventHandler(new EscFirmwareStatusEventArgs { Version = version, Remark = "firmware upload" });
            }
         }

        /// <description>Sends the current line to the controller; the last line switches the state to finalizing.</description>
        private async Task SendNextLine()
        {
            try
            {
                // Line 0 is the erase request, also when it is sent again; each later line sets
                // Updating first, so only the last line leaves the service in Finalizing.
                UpdateState = Idx == 0 ? EscFirmwareUpdateState.Erasing : EscFirmwareUpdateState.Updating;

                // With 5 lines, Idx 4 is the last and sets Finalizing.
                if (Idx == (EscFirmware.Count() - 1))
                {

                   UpdateState = EscFirmwareUpdateState.Finalizing;
                }

                await SendMessage(EscFirmware[Idx]);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Failed sending next line.");
                UpdateErrorEventHandler(new EscFirmwareStatusEventArgs { Version = Version, Remark = $"Failed sending next line." });
            }
        }

        private async Task SendMessage(string toWrite)
        {
            // Each line ends with "\n" and is ASCII-encoded, so characters outside ASCII are sent
            // as '?'.
            toWrite = $"{toWrite}\n";
            var bytes = System.Text.Encoding.ASCII.GetBytes(toWrite);
            var writer = new Windows.Storage.Streams.DataWriter();
            writer.WriteBytes(bytes);

            // A GATT failure is thrown, so each caller reports it as it reports any other error.
            if (await Characteristics.WriteValueAsync(writer.DetachBuffer()) != GattCommunicationStatus.Success)
                throw new Exception("GATT write failed");
        }

        /// <description>Resets all properties of service.</description>
        private async Task ResetState()
        {
            await Task.CompletedTask;

            UpdateState = EscFirmwareUpdateState.Unknown;
            EscFirmware = new Dictionary<int, string>();
            Idx = 0;
            Attempt = 0;
        }

        bool _finishIsCalled = false;
        bool _finishIsSuccessful = false;
        uint _fwSize;
        uint _paddedFwSize;
        /// <summary>
        /// Running buffer of the chunk path; only entries 0 to 3 change, one per 4-byte word.
        /// </summary>
        byte[] _cprBuf = new byte[16];
        /// <summary>
        /// 496 file bytes padded with 0xff, which with the 16-byte counter makes 512.
        /// </summary>
        byte[] _fwPaddedChunk = new byte[496];
        /// <summary>
        /// 16-byte little-endian counter, incremented before each chunk is sent.
        /// </summary>
        byte[] _chunkCounter = new byte[16];
        string _firmwareFile;
        /// <summary>
        /// Set once per file: 512 when the file has 496 bytes or more, else file size + 16 (a
        /// 100-byte file gives 116).
        /// </summary>
        uint _chunkSize;
        string? _accessData;
        int _processedBytes;

        public bool FinishIsCalled { get => _finishIsCalled; set => _finishIsCalled = value; }
        public bool FinishIsSuccessful { get => _finishIsSuccessful; set => _finishIsSuccessful = value; }
        public uint FwSize { get => _fwSize; set => _fwSize = value; }
        public uint PaddedFwSize { get => _paddedFwSize; set => _paddedFwSize = value; }
        public string FirmwareFile { get => _firmwareFile; set => _firmwareFile = value; }
        public string? AccessData { get => _accessData; set => _accessData = value; }
        public int ProcessedBytes { get => _processedBytes; set => _processedBytes = value; }
        public List<byte> CprBufList => _cprBuf.ToList();
        public List<byte> FwPaddedChunkList => _fwPaddedChunk.ToList();
        public List<byte> ChunkCounterList => _chunkCounter.ToList();

        Bluetooth.Model.GattServiceContainer? _gattService;

        /// <summary>
        /// Opens the file shared for reading, records its size, fills the first padded chunk and
        /// sends it. SendEscChunkAsync then keeps sending until Finish. Both catches log and
        /// rethrow.
        /// </summary>
        public async Task LoadEscFirmwareAsync(string? accessData, string firmwareFile)
        {
            FinishIsCalled = false;
            FinishIsSuccessful = false;
            _firmwareFile = firmwareFile;
            _accessData = accessData;
            try
            {
                using (FileStream fileStream = File.Open(firmwareFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    _fwSize = checked((uint)fileStream.Length);
                    // A chunk is the 16-byte counter and up to 496 bytes of the file, padded with 0xff.
                    _chunkSize = Math.Min(_fwSize + 16, 0x200);
                    // Always the buffer length, 496, so each GetPaddedChunk call stops after 496
                    // counted bytes.
                    _paddedFwSize = (uint)_fwPaddedChunk.Length;
                    _processedBytes = 0;

                    await GetPaddedChunk(fileStream);
                    await SendEscChunkAsync();
                }
            }
            catch (IOException ex)
            {
                Log.Logger.Error(ex.ToString());
                throw;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Reopens the file at the running count and fills the next chunk; after the first chunk of
        /// a 1000-byte file it seeks to 496.
        /// </summary>
        public async Task ContinueFirmwareUpdate()
        {
            var sent = _processedBytes;
            using (FileStream fileStream = File.Open(FirmwareFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                fileStream.Seek(_processedBytes, SeekOrigin.Begin);
                var result = await GetPaddedChunk(fileStream);
                if (!result)
                {
                    _finishIsCalled = true;
                }
            }

            // A chunk that holds the file's next bytes is sent on.
            if (_processedBytes > sent)
                await SendEscChunkAsync();
        }

        /// <summary>
        /// Fills the chunk with 0xff, then reads 16-byte blocks into it and folds each block's four
        /// words into buffer entries 0 to 3. The count grows by 16 per block even for a short one.
        /// For a 1000-byte file, two calls each count 496 bytes. A third reads 8 bytes, counts 16
        /// and then gets a zero read, so it calls Finish and returns false. ContinueFirmwareUpdate
        /// still sends that chunk.
        /// </summary>
        private async Task<bool> GetPaddedChunk(FileStream fileStream)
        {
            for (int i = 0; i < 496; i++)
                _fwPaddedChunk[i] = 0xff;

            uint processed = 0;

            while (processed < PaddedFwSize)
            {
                var dataBuf = new byte[16];
                var read = fileStream.Read(dataBuf, 0, 16);
                System.Buffer.BlockCopy(dataBuf, 0, _fwPaddedChunk, (int)processed, read);

                if (read == 0)
                {
                    Finish();
                    return false;
                }

                if (_processedBytes > (_fwSize - 1))
                {
                    Finish();
                    return false;
                }

                // Convert to uint32 little endian
                for (int i = 0; i < 16; i+= 4)
                {
                    // CprBufList copies the buffer on every access; the entry becomes the top byte
                    // and word bytes 2, 1, 0 the lower bytes, while byte 3 is not read.
                    uint cpr = (uint)this.CprBufList[i / 4] << 24;
                    cpr += (uint)dataBuf[i + 2] << 16;
                    cpr += (uint)dataBuf[i + 1] << 8;
                    cpr += dataBuf[i + 0];
                    cpr = cpr ^ (cpr >> 1);
                    cpr = cpr ^ (cpr >> 2);
                    cpr = cpr ^ (cpr >> 4);
                    cpr = cpr ^ (cpr >> 8);
                    // The kept low byte depends only on bits 0 to 22 of the word, so a zero word
                    // leaves the entry unchanged.
                    this._cprBuf[i / 4] = (byte)(this.CprBufList[i / 4] ^ cpr);

                    processed += 4;
                    _processedBytes += 4;
                }
            }

            return true;
        }


        void Finish()
        {
            FinishIsCalled = true;
            FinishIsSuccessful = true;
        }

        void Observer_DataReceived(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
        }

        /// <summary>
        /// Increments the counter and builds the packet: counter bytes, then groups of a one-byte
        /// offset plus up to 13 chunk bytes. A full chunk gives 39 groups, 38 of 14 bytes and one
        /// of 3 for bytes 494 and 495, so 551 bytes. A 30-byte file gives offsets 0, 13 and 26,
        /// three groups of 14 with 0xff after byte 29, so 58 bytes.
        /// </summary>
        async Task SendEscChunkAsync()
        {
            // Increment Chunk Counter
            for (int i = 0; i < 16; i++)
            {
                // A carry moves up only when a byte wraps to 0: the 256th increment leaves bytes 0
                // and 1 as 0x00, 0x01.
                this._chunkCounter[i] = (byte)(this._chunkCounter[i] + 1);
                if (this._chunkCounter[i] != 0)
                {
                    break;
                }
            }

            List<byte> buf = ChunkCounterList;
            var offset = 0;
            // Branch to take care of larger than 13 chunk files
            if (_chunkSize == 0x200)
            {
                while (offset < 496)
                {
                    // The offset keeps only its low 8 bits: 260 is sent as 4, 494 as 238.
                    List<byte> chunk = new List<byte>() { (byte)offset };

                    for (int k = offset; k < offset + 13 && k < 496; k++)
                    {
                        chunk.Add(_fwPaddedChunk[k]);
                    }
                    buf.AddRange(chunk);
                    offset = offset + 13;
                }
            }
            else
            {
                while (offset < _fwSize)
                {
                    var fwPaddedChunk = FwPaddedChunkList;
                    List<byte> chunk = new List<byte>() { (byte)offset };

                    for (int i = offset; i<(offset+13) && i < 496; i++)
                    {
                        chunk.Add (fwPaddedChunk[i]);
                    }
                    buf.AddRange(chunk);
                    offset = offset + 13;
                }     
            }

            var writer = new DataWriter();
            writer.WriteBytes(buf.ToArray());
            var result = await _gattService.Characteristics.WriteValueAsync(writer.DetachBuffer());

            if (result == GattCommunicationStatus.Success)
            {
                // Unless Finish has run, the next chunk is read and sent from here, and that send
                // returns here again, so a file of n chunks nests n calls; a failed write throws
                // back through all of them.
                if (!(_finishIsCalled && _finishIsSuccessful))
                {
                    await ContinueFirmwareUpdate();
                }
            }
            else
            {

                throw new Exception("Chrateristic error");
            }
        }
    }
}
