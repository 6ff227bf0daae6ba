using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Branelia.DiagnosticTool.Bluetooth.EscFirmware
{
    public class EscFirmwareService
    {
        bool _finishIsCalled = false;
        bool _finishIsSuccesfull = false;
        uint _fwSize;
        uint _paddedFwSize;
        byte[] _cprBuf = new byte[16];
        byte[] _fwPaddedChunk = new byte[496];
        byte[] _chunkCounter = new byte[16];
        string _firmwareFile;
        uint _chunkSize;
        string? _accessData;
        int _processedBytes;

        public bool FinishIsCalled { get => _finishIsCalled; set => _finishIsCalled = value; }
        public bool FinishIsSuccesfull { get => _finishIsSuccesfull; set => _finishIsSuccesfull = value; }
        public uint FwSize { get => _fwSize; set => _fwSize = value; }
        public uint PaddedFwSize { get => _paddedFwSize; set => _paddedFwSize = value; }
        public string FirmwareFile { get => _firmwareFile; set => _firmwareFile = value; }
        public string? AccessData { get => _accessData; set => _accessData = value; }
        public int ProcessedBytes { get => _processedBytes; set => _processedBytes = value; }
        public List<byte> CprBufList => _cprBuf.ToList();
        public List<byte> FwPaddedChunkList => _fwPaddedChunk.ToList();
        public List<byte> ChunkCounterList => _chunkCounter.ToList();

        Model.GattServiceContainer? _gattService;

        public void SetCharacteristics(GattCharacteristic characteristics)
        {

            _gattService = new Model.GattServiceContainer();
            _gattService.ServiceType = Enums.GattServiceType.ESCPentheonFirmwareService;
            _gattService.Service = characteristics.Service;
            _gattService.Characteristics = characteristics;
            characteristics.ValueChanged += Observer_DataReceived;
        }

        public async Task LoadEscFirmwareAsync(string? accessData, string firmwareFile)
        {
            FinishIsCalled = false;
            FinishIsSuccesfull = false;
            _firmwareFile = firmwareFile;
            _accessData = accessData;
            try
            {
                using (FileStream fileStream = File.Open(firmwareFile, FileMode.Open, FileAccess.Read))
                {
                    _fwSize = checked((uint)fileStream.Length);
                    _processedBytes = 0;

                    await SendEscChunkAsync();
                }
            }
            catch (IOException ex)
            {
                Log.Logger.Error(ex.ToString());
                throw;
            }
            catch (Exception)
            {
            }
        }

        public async Task ContinueFirmwareUpdate()
        {
            using (FileStream fileStream = File.Open(FirmwareFile, FileMode.Open, FileAccess.Read))
            {
                fileStream.Seek(_processedBytes, SeekOrigin.Begin);
                var result = await GetPaddedChunk(fileStream);
                if (!result)
                {
                    _finishIsCalled = true;
                }
            }
        }

        private async Task<bool> GetPaddedChunk(FileStream fileStream)
        {
            for (int i = 0; i < 496; i++)
                _fwPaddedChunk[i] = 0xff;

            uint processed = 0;

            while (processed < PaddedFwSize)
            {
                var dataBuf = new byte[16];
                var data = fileStream.Read(dataBuf, 0, 16);
                System.Buffer.BlockCopy(dataBuf, 0, _fwPaddedChunk, (int)_processedBytes, 16);

                if (data == 0)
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
                    uint cpr = (uint)this.CprBufList[i / 4] << 24;
                    cpr += (uint)dataBuf[i + 2] << 16;
                    cpr += (uint)dataBuf[i + 1] << 8;
                    cpr += dataBuf[i + 0];
                    cpr = cpr ^ (cpr >> 1);
                    cpr = cpr ^ (cpr >> 2);
                    cpr = cpr ^ (cpr >> 4);
                    cpr = cpr ^ (cpr >> 8);
                    this._cprBuf[i / 4] = (byte)(this.CprBufList[i / 4] ^ cpr);

                    processed += 16;
                    _processedBytes += 16;
                }
            }

            return true;
        }


        void Finish()
        {
            FinishIsCalled = true;
            FinishIsSuccesfull = true;
        }

        void Observer_DataReceived(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
        }

        async Task SendEscChunkAsync()
        {
            // Increment Chunk Counter
            for (int i = 0; i < 16 && _chunkCounter[i] == 255; i++)
            {
                this._chunkCounter[i] = 0;
                if (i < 15)
                {
                    this._chunkCounter[i + 1] = (byte)(this._chunkCounter[i + 1] + 1);
                }
            }

            List<byte> buf = ChunkCounterList;
            var x = 0;
            // Branch to take care of larger than 13 chunk files
            if (_chunkSize == 0x200)
            {
                while (x < 496)
                {
                    List<byte> chunk = new List<byte>() { (byte)x };

                    for (int k = x; k < x + 13; k++)
                    {
                        chunk.Add(_fwPaddedChunk[k]);
                    }
                    buf.AddRange(chunk);
                    x = x + 13;
                }
            }
            else
            {
                while (x < _fwSize)
                {
                    var fwPaddedChunk = FwPaddedChunkList;
                    List<byte> chunk = new List<byte>() { buf[x] };

                    for (int i = x; i<(x+13); i++)
                    {
                        chunk.Add (fwPaddedChunk[i]);
                    }
                    x = x + 13;
                }     
            }

            var writer = new DataWriter();
            writer.WriteBytes(buf.ToArray());
            var result = await _gattService.Characteristics.WriteValueAsync(writer.DetachBuffer());

            if (result == GattCommunicationStatus.Success)
            {
                if (!(_finishIsCalled && _finishIsSuccesfull))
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
