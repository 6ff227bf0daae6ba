/*
 * Handles the configuration screen's user input (the Enter key, validation, disconnect and pair)
 * and the dongle's Bluetooth replies. Each reply arrives as EventArgs and is cast to
 * BluetoothMessageEventArgs. Authorization replies set isAuthorised and isAuthorizing. Credential
 * replies fill the shared bluetoothService.Credentials one item at a time, and busy state ends
 * once Credentials.IsPopulated holds. Firmware-update replies start an ESC firmware update or
 * record the dongle's operational status. Several handlers are async void, so callers cannot await
 * them.
 */
using Branelia.DiagnosticTool.Bluetooth;
using Branelia.DiagnosticTool.Bluetooth.Enums;
using Branelia.DiagnosticTool.Bluetooth.Model;
using Branelia.DiagnosticTool.Essentials;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.Configuration
{
    public partial class ConfigurationViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Only the Return key reaches the article and serial handling; every other key is ignored.
        /// </summary>
        public async Task HandleEnter(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                await OnArticleAndSerialTextInputKeyDown(e);
            }
        } 

        /// <summary>
        /// ContinueEnabled mirrors whatever ValidateInput returns, and is set only when that
        /// awaited validation finishes.
        /// </summary>
        public async void ValidateConfigInput()
        {
            if (await ValidateInput())
            {
                ContinueEnabled = true;
            }
            else
            {
                ContinueEnabled = false;
            }
        }

        public async void  HandleDisconnect()
        {
            await DisconnectAsync();
        }

        public async void HandlePair()
        {
            await LoadInformation();
        }

        /// <summary>
        /// Items are checked in a fixed order: auth permission, then auth release, then generic
        /// error. Within auth permission, the first matching value among 1, 2 and 3 decides the
        /// outcome. Any other value leaves both flags as they were.
        /// </summary>
        private async void BluetoothService_NotifyMessage(object? sender, EventArgs e)
        {
            await Task.CompletedTask;
            // This is a direct cast, so EventArgs of any other type throws InvalidCastException.
            var blMessageArgs = (BluetoothMessageEventArgs)e;
            if (blMessageArgs.Message.Datas.Any(x => x.item == Data.Item.ActualDongleAuthPermission))
            {
                // response to a authorization result request (33280) (=>PPS-6229)
                if (blMessageArgs.Message.Datas.Any(x => x.Variant.U == 1))
                {
                    // 01: Password authentication OK
                    isAuthorised = true;
                    isAuthorizing = false;
                }
                else if (blMessageArgs.Message.Datas.Any(x => x.Variant.U == 2))
                {
                    // 02: Password authentication failed
                    isAuthorised = false;
                    isAuthorizing = false;
                }
                else if (blMessageArgs.Message.Datas.Any(x => x.Variant.U == 3))
                {
                    // 03: Engineer authentication OK
                    isAuthorised = true;
                    isAuthorizing = false;
                }
            }
            else if (blMessageArgs.Message.Datas.Any(x => x.item == Data.Item.ActualDongleAuthRelease)) //ack for authorization used to unlock extra commands (=>PPS-6253)
            {
                Log.Logger.Information("Access level persistency updated by dongle");
            }
            else if (blMessageArgs.Message.Datas.Any(x => x.item == Data.Item.GenericError))
            {
                Log.Logger.Error("Dongle responded with error");
            }
            else
            {
                // This handler is async void, so the exception goes to the synchronization
                // context, not to the code that raised the event.
                throw new Exception("Unknown item received in ConfigurationViewModel.BluetoothService_NotifyMessage");
            }
        }

        /// <summary>
        /// Only the first data item is read. An empty message skips the id update but still runs
        /// the connection-state reset below.
        /// </summary>
        private async Task UpdateOldDeviceId(Branelia.DiagnosticTool.Bluetooth.Model.BluetoothMessageEventArgs blMessageArgs)
        {
            await Task.CompletedTask;
            var data = blMessageArgs.Message.Datas.FirstOrDefault();
            if (data is not null)
            {
                if (data.item == Data.Item.SettingConfigurationKey)
                {
                    // The key is written as a signed value (BluetoothService), so it is read as one
                    // and kept for comparison with the tool now connected.
                    oldDeviceId = data.Variant.I;
                }
                else
                {
                    throw new Exception("Unexpected item received while reading the previous tool id");
                }
            }

            // Busy state is cleared only when every credential is present; otherwise IsBusy stays
            // as it was.
            if (bluetoothService.Credentials.IsPopulated)
            {
                IsBusy = false;
                bluetoothService.loadingCredentials = false;
            }

            // Clear PassKey and Mac Address
            PassKeyOrMacAddress = string.Empty;
            PassKeyMessage = string.Empty;
            IsShowingPassKeyInput = false;
            IsConnected = true;
        }

        /// <summary>
        /// Each reply carries one setting, which the switch copies into the shared Credentials,
        /// turning null strings into empty ones. Unlisted items are ignored but still reach the
        /// reset below. The configuration key is read as signed and cast to uint, so -1 is stored
        /// as 4294967295.
        /// </summary>
        private async Task UpdateCredentials(Branelia.DiagnosticTool.Bluetooth.Model.BluetoothMessageEventArgs blMessageArgs)
        {
            await Task.CompletedTask;
            var data = blMessageArgs.Message.Datas.FirstOrDefault();
            if (data is not null)
            {
                switch (data.item)
                {
                    case Data.Item.SettingToolArticle:
                        bluetoothService.Credentials.ArticleNumber = data.Variant.Str ?? "";
                        break;
                    case Data.Item.SettingEscSerialNumber:
                        bluetoothService.Credentials.EscSerialNumber = data.Variant.Str ?? "";
                        break;
                    case Data.Item.SettingToolRevision:
                        bluetoothService.Credentials.RevisionNumber = data.Variant.Str ?? "";
                        break;
                    case Data.Item.SettingToolModelName:
                        bluetoothService.Credentials.Model = data.Variant.Str ?? "";
                        break;
                    case Data.Item.SettingToolSerial:
                        bluetoothService.Credentials.SerialNumber = data.Variant.Str ?? "";
                        break;
                    case Data.Item.SettingConfigurationKey:
                        bluetoothService.Credentials.DeviceId = (uint)data.Variant.I;
                        break;
                }
            }

            // Every reply re-checks IsPopulated, so whichever credential completes the set is the
            // one that clears IsBusy and loadingCredentials.
            if (bluetoothService.Credentials.IsPopulated)
            {
                IsBusy = false;
                bluetoothService.loadingCredentials = false;
            }

            // Clear PassKey and Mac Address
            PassKeyOrMacAddress = string.Empty;
            PassKeyMessage = string.Empty;
            IsShowingPassKeyInput = false;
            IsConnected = true;
        }

        private async void SendDongleStatusRequestMessage(object? sender, EventArgs e)
        {
            Log.Logger.Information("Getting dongle ready");
            var blMessageArgs = (BluetoothMessageEventArgs)e;
            // Both replies carry ActionFirmwareUpdateEsc: the sequence number of the start message
            // (0x4005) tells it from the answer to a status request.
            if (blMessageArgs.Message.Datas.Any(x => x.item == Data.Item.ActionFirmwareUpdateEsc) && blMessageArgs.Message.Seqnum == 16389)//=> PPS-6236
            {
                // The status request's result is discarded; the firmware update is initialized
                // only after that request has been sent.
                _ = await bluetoothService.SendDongleStatusRequestMessage();
                await bluetoothService.EscFirmwareService.InitializeFirmwareUpdate(EscFirmwareStream, EscFirmwareVersion);
                Log.Logger.Information("Initialized dongle and obtained initial status");
            }
            else if (blMessageArgs.Message.Datas.Any(x => x.item == Data.Item.ActionFirmwareUpdateEsc))
            {
                // The status byte comes from the first data item's unsigned variant. If the list
                // is empty or Variant is null, casting the null to byte throws
                // InvalidOperationException. The same value is also stored in SystemObservable.
                DongleOperationalStatus = (DongleOperationalStatus)(byte)blMessageArgs.Message.Datas.FirstOrDefault()?.Variant?.U;
                SystemObservable.DongleOperationalStatus = (byte)blMessageArgs.Message.Datas.FirstOrDefault()?.Variant?.U;
            }
            // This is logged on every call, including messages that match neither branch.
            Log.Logger.Information("Got initial dongle status");
        }

        /// <summary>
        /// The saving message stays visible for two seconds before StartUpdatingConfig begins.
        /// </summary>
        private async void NextPage()
        {
            UpdateMessage = "Saving to database";
            await Task.Delay(2000);
            await StartUpdatingConfig();
        }
    }
}
