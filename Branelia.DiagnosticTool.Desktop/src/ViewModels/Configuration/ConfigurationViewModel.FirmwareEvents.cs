/*
 * Turns firmware and pairing events from the connected tool into user-facing progress messages,
 * busy flags and forced firmware updates. Most event handlers set a localized UpdateMessage, raise
 * IsUpdating for a fixed delay, then clear it. When the tool is lost, or an ESC update finishes
 * and the dongle resets, credentials are reloaded into credentialsAfterUpdate for ConfigureTool. A
 * forced update runs only when ForceUpdateFirmwareVersion is set, and
 * SystemObservable.IsForceUpdating is set before it starts.
 */
using AngleSharp;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Bluetooth;
using Branelia.DiagnosticTool.Bluetooth.EscFirmware.Model;
using Branelia.DiagnosticTool.Bluetooth.Model;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.IO.Ports;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.Configuration
{
    public partial class ConfigurationViewModel
        : ViewModelBase
    {
        public async Task StartUpdatingConfig()
        {
            await ConfigureTool();
        }

        private async void PairBluetooth()
        {
            // The old pass key message is cleared first, so a stale error is not shown on either
            // branch.
            PassKeyMessage = string.Empty;

            // Fabrication engineers get the pass key input instead of loading information.
            if (IsFabricationEngineer)
            {
                IsShowingPassKeyInput = true;

                return;
            }

            // Only do bluetooth pairing when a connection is selected
            if (SelectedBluetoothConnection == null)
            {
                return;
            }

            await LoadInformation();
        }

        private async Task UpdateNeedEscFirmware()
        {
            // An empty or whitespace version means no forced update, so no state changes.
            if (string.IsNullOrWhiteSpace(ForceUpdateFirmwareVersion) == false)
            {
                ForceFirmwareUpdateMessage = string.Empty;

                SystemObservable.IsForceUpdating = true;

                await UpdateEscFirmware();
            }
        }

        private async Task UpdateNeedBluetoothFirmware()
        {
            if (string.IsNullOrWhiteSpace(ForceUpdateFirmwareVersion) == false)
            {
                ForceFirmwareUpdateMessage = string.Empty;

                SystemObservable.IsForceUpdating = true;

                await UpdateBluetoothFirmware();
            }
        }

        private async void OnStatusUpdateException(object sender, EventArgs e)
        {
            UpdateMessage = GetLocalizedValue("Operation_ToolLost");

            Log.Logger.Information(GetLocalizedValue("Update_PreparingRollback"));

            // Waits three seconds before reading credentials, then runs the full configuration
            // again through StartUpdatingConfig.
            await Task.Delay(TimeSpan.FromSeconds(3));

            var credentials = await LoadCredentials();

            credentialsAfterUpdate = credentials;

            await StartUpdatingConfig();
        }

        private async void OnStatusUpdated(object sender, EventArgs e)
        {
            UpdateMessage = GetLocalizedValue("EscFirmwareStatusEventArgs_Updated");

            // IsUpdating is only held for three seconds to show the message as busy, then cleared
            // whatever the update is doing.
            IsUpdating = true;

            await Task.Delay(TimeSpan.FromSeconds(3));

            IsUpdating = false;
        }

        private async void OnNewFirmwareDownloaded(object sender, EventArgs e)
        {
            var firmwareEventArgs = (EscFirmwareStatusEventArgs)e;

            // The version and remark come from the status args, for example "…: 2.1. … remark...".
            UpdateMessage = $"{GetLocalizedValue("FirmwareADownloaded")}: {firmwareEventArgs.Version}. {GetLocalizedValue("FirmwareWillUpdated")} {firmwareEventArgs.Remark}...";

            IsUpdating = true;

            await Task.Delay(TimeSpan.FromSeconds(5));

            IsUpdating = false;
        }

        private async void EscService_OnFirmwareFinishUpdateAsync(object sender, EventArgs e)
        {
            var firmwareEventArgs = (EscFirmwareStatusEventArgs)e;

            UpdateMessage = GetLocalizedValue("ESCFirmwareStateChangeToMsg_ResettingESC");

            var sendResult = await bluetoothService.SendFinishEscFirmwareUpdateMessage();

            // The version and credentials change only when the finish message is sent and the
            // dongle reports normal status. Otherwise IsUpdating and the resetting message stay as
            // they are.
            if (sendResult)
            {
                if (await IsDongleStatusResetToNormal())
                {
                    // The version is recorded before the five-second wait and the credential read.
                    SystemObservable.EscFirmwareVersion = firmwareEventArgs.Version;

                    await Task.Delay(TimeSpan.FromSeconds(5));

                    // The identity read after the update, which ConfigureTool compares with the
                    // one read before it.
                    credentialsAfterUpdate = await LoadCredentials();
                    IsUpdating = false;
                }
            }
        }
    }
}
