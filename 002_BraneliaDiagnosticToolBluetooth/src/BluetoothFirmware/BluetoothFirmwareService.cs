using Serilog;
using System;
using System.Collections.Generic;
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
        #region Dongle firmware
        private byte[] cprBuf = new byte[16];
        private byte[] bootResetCmd = new byte[8];
        private const byte FIRMWARE_UID = 0x01;

        private uint payloadMaxLength = 500;
        #endregion

        private bool _finishIsCalled = false;
        private bool _finishIsSuccesfull = false;
        private uint _fwSize;
        private string _firmwareFile;
        private string? _accessData;
        private int _processedBytes;


        public List<byte> CprBufList => cprBuf.ToList();
        public EventHandler? OnReset { get; set; }
        public string? AccessData { get => _accessData; set => _accessData = value; }
        public string FirmwareFile { get => _firmwareFile; set => _firmwareFile = value; }
        public uint FwSize { get => _fwSize; set => _fwSize = value; }
        public int ProcessedBytes { get => _processedBytes; set => _processedBytes = value; }
        public bool FinishIsCalled { get => _finishIsCalled; set => _finishIsCalled = value; }
        public bool FinishIsSuccesfull { get => _finishIsSuccesfull; set => _finishIsSuccesfull = value; }

        Model.GattServiceContainer? _gattService;

        public void SetCharacteristics(GattCharacteristic characteristics)
        {

            _gattService = new Model.GattServiceContainer();
            _gattService.ServiceType = Enums.GattServiceType.DongleFirmwareService;
            _gattService.Service = characteristics.Service;
            _gattService.Characteristics = characteristics;
            characteristics.ValueChanged += Observer_DataReceived;
        }

        public async Task ContinueFirmwareUpdate()
        {
            Log.Logger.Information("ContinueFirmwareUpdate");
            try
            {
                using (FileStream fileStream = File.Open(FirmwareFile, FileMode.Open, FileAccess.Read))
                {
                    fileStream.Seek(ProcessedBytes, SeekOrigin.Begin);
                    if ((ProcessedBytes + 4) > fileStream.Length)
                        await Task.Delay(TimeSpan.FromMilliseconds(250));
                    var result = await GetCprBuffer(fileStream);
                    if (!result)
                    {
                        _finishIsCalled = true;
                        Log.Logger.Information("GetCprBuffer fails, Not result, Finished is set true");
                    }
                    else
                    {
                        if (ProcessedBytes == fileStream.Length)
                        {
                            Log.Logger.Information("ProcessedBytes == fileStream.Length");
                            return;
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                Log.Logger.Error(ex.ToString());
                throw;
            }
            catch (Exception exception)
            {
                Log.Logger.Information("Exception " + exception.ToString() );
            }
        }
        public async Task<bool> LoadBluetoothFirmwareAsync(string? accessData, string firmwareFile)
        {
            Log.Logger.Information("Start LoadBluetoothFirmwareAsync");
            FinishIsCalled = false;
            FinishIsSuccesfull = false;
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
                return false;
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

        private async Task<bool> GetCprBuffer(Stream stream)
        {
            try
            {

                int i;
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
                    stream.Read(data, 0, 16);

                    for (i = 0, cprBufIndex = 0; i < 16; i += 4, cprBufIndex++)
                    {
                        if ((processed + 4) > toProcess)
                        {
                            Finish();
                            return false;
                        }

                        cpr = (uint)cprBuf[cprBufIndex];
                        cpr <<= 8;
                        cpr += data[i + 2];
                        cpr <<= 8;
                        cpr += data[i + 1];
                        cpr <<= 8;
                        cpr += data[i + 0];

                        cpr = cpr ^ (cpr >> 1);
                        cpr = cpr ^ (cpr >> 2);
                        cpr = cpr ^ (cpr >> 4);
                        cpr = cpr ^ (cpr >> 8);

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
            FinishIsSuccesfull = true;
        }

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
   
        private void Observer_DataReceived(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            if (FinishIsCalled)
            {
                if (FinishIsSuccesfull)
                {
                    OnReset(this, EventArgs.Empty);
                }
                else
                {
                    OnReset(this, EventArgs.Empty);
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

        public bool RestartedSuccefully(byte[] data)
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
