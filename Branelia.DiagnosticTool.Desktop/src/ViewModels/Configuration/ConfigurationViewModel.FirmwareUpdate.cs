/*
 * Drives the tool's firmware update and configuration sequence. ConfigureTool compares the dongle
 * firmware and then the ESC firmware with the versions held in SystemObservable. It starts at most
 * one update per call and returns, so configuration runs only on a call where neither update is
 * started. Around an ESC update, the credentials read before it are compared with
 * credentialsAfterUpdate to restore identity fields. Both update helpers fetch firmware either by
 * ForceUpdateFirmwareVersion from apiService or from the config device, and restore the
 * force-update prompt when that fails.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Bluetooth;
using Branelia.DiagnosticTool.Bluetooth.Model;
using Branelia.DiagnosticTool.HIP;
using GalaSoft.MvvmLight;
using Serilog;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.Configuration
{
    public partial class ConfigurationViewModel : ViewModelBase
    {
        public async Task ConfigureTool()
        {
            // A call made while a forced update is flagged only ends that forced update and clears
            // IsUpdating; none of the comparison, flashing or credential steps run.
            if (SystemObservable.IsForceUpdating)
            {
                SystemObservable.IsForceUpdating = false;
                IsUpdating = false;
            }
            else
            {
                Log.Logger.Information("Configure Tool");
                // No config device means no target versions to compare against, so the method
                // stops here and leaves IsUpdating unchanged.
                DeviceObservable deviceObservable = SystemObservable.GetConfigDevice();
                // A tool without a loaded configuration (a new tool before its article is
                // entered, or none found) has nothing to update to.
                if (deviceObservable == null)
                {
                    ConfigurationMessage = GetLocalizedValue("message_configuration_failed");
                    Log.Logger.Error("Configure Tool without a configuration");
                    return;
                }
                // The dongle is always checked before the ESC, and the early return means a tool
                // needing both updates gets them over separate calls.
                if (deviceObservable.DongleFirmwareVersion.SwVersion != SystemObservable.DongleFirmwareVersion)
                {
                    // Nur gehen wenn Bluetooth Firmware nicht gleich den Firmware Versionen
                    // der Firmwaremappe ist.
                    await UpdateBluetoothFirmware();
                    return;
                }
                // The ESC check is skipped entirely when SystemObservable has no ESC version,
                // meaning null, empty or whitespace.
                if (!string.IsNullOrWhiteSpace(SystemObservable.EscFirmwareVersion) &&
                    deviceObservable.ESCFirmwareVersion.SwVersion != SystemObservable.EscFirmwareVersion)
                {
                    // Aktuelle Credentials der Bluetooth Schnittstelle und ESC laden
                    credentialsBeforeUpdate = await LoadCredentials();
                    
                    // Prozess für ESC Update starten
                    await UpdateEscFirmware();
                    return;
                }

                // Only these four identity fields are restored. For example, if SerialNumber
                // changed across the ESC update, all four values from before are copied over, and
                // the whole credentialsAfterUpdate record is written back with its other fields
                // unchanged.
                if (credentialsBeforeUpdate!=null && credentialsAfterUpdate != null)
                {
                    if (credentialsBeforeUpdate.EscSerialNumber != credentialsAfterUpdate.EscSerialNumber ||
                            credentialsBeforeUpdate.SerialNumber != credentialsAfterUpdate.SerialNumber ||
                            credentialsBeforeUpdate.RevisionNumber != credentialsAfterUpdate.RevisionNumber ||
                            credentialsBeforeUpdate.ArticleNumber != credentialsAfterUpdate.ArticleNumber)
                    {
                        // Credentials im credentialsAfterUpdate überschreiben
                        credentialsAfterUpdate.EscSerialNumber = credentialsBeforeUpdate.EscSerialNumber;
                        credentialsAfterUpdate.SerialNumber = credentialsBeforeUpdate.SerialNumber;
                        credentialsAfterUpdate.RevisionNumber = credentialsBeforeUpdate.RevisionNumber;
                        credentialsAfterUpdate.ArticleNumber = credentialsBeforeUpdate.ArticleNumber;
                        await bluetoothService.TryWriteCredentials(credentialsAfterUpdate);

                    }
                }

                // The flag is raised before flashing, and the loop below polls it every second.
                // This method never clears it, so the call completes only after the flag turns
                // false.
                isConfiguring = true;

                await FlashConfigurationDevice();

                while (isConfiguring)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }

                Credentials credentials;

                // Credentials are read again after flashing. SystemObservable is updated only when
                // they are non-null and populated; otherwise its previous values remain, but
                // IsUpdating is still cleared.
                credentials = await LoadCredentials();
                if (credentials != null)
                {
                    if (credentials.IsPopulated)
                    {
                        SystemObservable.ConfigurationKey = credentials.DeviceId;
                        SystemObservable.ArticleNumber = credentials.ArticleNumber;
                        SystemObservable.RevisionNumber = credentials.RevisionNumber;
                        SystemObservable.SerialNumber = credentials.SerialNumber;
                        SystemObservable.EscSerial = credentials.EscSerialNumber;
                        SystemObservable.Model = credentials.Model;
                    }
                }

                IsUpdating = false;

                Log.Logger.Information("Configure Tool done");
            }
        }

        private async Task WaitForConfigurationConfirmed(ParameterObservable parameterObservable)
        {
            // A fixed 10-second grace period elapses before Confirmed is checked. On a timeout the
            // message stays for another 5 seconds, so IsUpdating clears about 15 seconds after the
            // call.
            await Task.Delay(10000);
            try
            {
                if (!parameterObservable.Confirmed)
                {
                    UpdateMessage = GetLocalizedValue("MessageCheckJob");
                    isTimedOut = true;
                    await Task.Delay(5000);
                    IsUpdating = false;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a faulted check leaves IsUpdating as it
                // was.
                Log.Logger.Error(ex, "Could not get config parameters after update timeout");
            }
        }

        /// <summary>
        /// Two phases run in turn: obtain the firmware stream, then send the start command. A
        /// failure in the first phase prevents the second.
        /// </summary>
        private async Task UpdateEscFirmware()
        {
            try
            {
                Log.Logger.Information("Updating ESC firmware");
                if (SystemObservable.IsForceUpdating)
                {
                    FirmwareDto esc;
                    try
                    {
                        esc = await apiService.GetFirmwareFor(FirmwareType.ESC, ForceUpdateFirmwareVersion);
                        // IsUpdating is raised only after the forced firmware lookup succeeds, so
                        // a failed lookup never shows the updating state.
                        IsUpdating = true;
                        
                        IsShowingForceUpdate = false;
                    }
                    catch (Exception e)
                    {
                        ForceFirmwareUpdateMessage = GetLocalizedValue("Force_Firmware_Update_Retrieving_Error");
                        // Rethrowing hands the failure to the outer catch, which resets the
                        // force-update state while this message stays visible.
                        throw;
                    }

                    EscFirmwareStream = await DownloadFirmware(esc);
                    // ForceUpdateFirmwareVersion is recorded as the ESC version, with null stored
                    // as an empty string.
                    EscFirmwareVersion = ForceUpdateFirmwareVersion ?? "";
                }
                else
                {
                    DeviceObservable configDevice = SystemObservable.GetConfigDevice();
                    EscFirmwareStream = await DownloadFirmware(configDevice.ESCFirmwareVersion);
                    EscFirmwareVersion = configDevice.ESCFirmwareVersion.SwVersion ?? "";
                }
            }
            catch
            {
                // Without a force update, a download failure returns silently with no message and
                // IsUpdating untouched.
                if (SystemObservable.IsForceUpdating)
                {
                    SystemObservable.IsForceUpdating = false;
                    IsUpdating = false;
                    IsShowingForceUpdate = true;
                }
                return;
            }

            try
            {                
                // Only the start command is sent here. The downloaded stream was stored in
                // EscFirmwareStream rather than passed to the call.
                await bluetoothService.SendStartEscFirmwareUpdateMessage();
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Dit not success in send start command");
                UpdateMessage = GetLocalizedValue("FirmwareUpdateFailed");
                // The failure message stays visible for 5 seconds before the updating state is
                // cleared.
                await Task.Delay(TimeSpan.FromSeconds(5));
                IsUpdating = false;
            }            
        }

        /// <summary>
        /// Follows the same force-or-config pattern as UpdateEscFirmware. Here the stream stays
        /// local and is passed directly to the dongle's firmware service.
        /// </summary>
        private async Task UpdateBluetoothFirmware()
        {
            Stream bluetoothStream;
            try
            {
                if (SystemObservable.IsForceUpdating)
                {
                    FirmwareDto dongle;

                    try
                    {
                        dongle = await apiService.GetFirmwareFor(FirmwareType.BluetoothDongle, ForceUpdateFirmwareVersion);
                        IsUpdating = true;
                        IsShowingForceUpdate = false;
                    }
                    catch (Exception e)
                    {
                        ForceFirmwareUpdateMessage = GetLocalizedValue("Force_Firmware_Update_Retrieving_Error");
                        throw;
                    }

                    bluetoothStream = await DownloadFirmware(dongle);
                }
                else
                {
                    DeviceObservable configDevice = SystemObservable.GetConfigDevice();
                    // The config device's dongle firmware entry, the one ConfigureTool found
                    // differing, selects the download.
                    bluetoothStream = await DownloadFirmware(configDevice.DongleFirmwareVersion);
                }
            }
            catch
            {
                if (SystemObservable.IsForceUpdating)
                {
                    SystemObservable.IsForceUpdating = false;
                    IsUpdating = false;
                    IsShowingForceUpdate = true;
                }
                return;
            }

            try
            {
                // Any exception from initialization shows the generic failure message for 5
                // seconds. Unlike the ESC path, the exception is not logged.
                await bluetoothService.BluetoothFirmwareService.InitializeFirmwareUpdate(bluetoothStream);
            }
            catch (Exception)
            {
                UpdateMessage = GetLocalizedValue("FirmwareUpdateFailed");
                await Task.Delay(TimeSpan.FromSeconds(5));
                IsUpdating = false;
            }
        }
    }
}
