using AutoMapper;
using GalaSoft.MvvmLight;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Bluetooth;
using Branelia.DiagnosticTool.Bluetooth.Model;
using Branelia.DiagnosticTool.Desktop;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Essentials;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Windows.Threading;
using Serilog;
using WPFSharp.Globalizer;
using System.Timers;
using Branelia.DiagnosticTool.Bluetooth.BluetoothFirmware.Model;
using Branelia.DiagnosticTool.Bluetooth.Enums;
using UnitsNet;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.Configuration
{
    /// <summary>
    /// ViewModel for viewing and managing device configuration parameters.
    /// Handles reading and writing configuration parameters between the device and UI,
    /// with real-time validation and state management.
    /// </summary>
    public partial class ConfigurationViewModel : ViewModelBase
    {
        private async void BluetoothService_OnBluetoothFirmwareStatusEventArgsChanged(object sender, EventArgs e)
        {
            var args = (BluetoothFirmwareStatusEventArgs)e;
            UpdateMessage = string.Format("WaitingForReconnect", args.Rc);
            IsUpdating = true;
            // Shows the reconnect message for 4 seconds, then clears the updating state.
            await Task.Delay(TimeSpan.FromSeconds(4));
            IsUpdating = false;
        }

        /// <summary>
        /// Handles Bluetooth service events for configuration key and parameter operations.
        /// </summary>
        private async void BluetoothService_ConfigurationKeyAndParameterOperations(object sender, EventArgs e)
        {
            var blMessageArgs = (BluetoothMessageEventArgs)e;
            // The first matching item type wins, and each check looks at all data entries in the
            // message.
            // The configuration key is read for the credentials and, after a configuration is
            // saved, again under its own sequence number to see the tool's new id.
            if (blMessageArgs.Message.Datas.Any(x => x.item == Data.Item.SettingConfigurationKey) && blMessageArgs.Message.Seqnum == (uint)MessageContext.GetUpdatedConfigurationKey)
            {
                await UpdateOldDeviceId(blMessageArgs);
                return;
            }

            if (blMessageArgs.Message.Datas.Any(x => x.item == Data.Item.SettingConfigurationKey || (x.item >= Data.Item.SettingEscSerialNumber && x.item <= Data.Item.SettingToolModelName)))
            {
                await UpdateCredentials(blMessageArgs);
                return;
            }

            if (blMessageArgs.Message.Datas.Any(x => x.item == Data.Item.ActionGetEscFirmwareVersion))
            {
                // Takes the string of the first data entry in the message.
                SystemObservable.EscFirmwareVersion = blMessageArgs.Message.Datas.FirstOrDefault()?.Variant?.Str;
                return;
            }

            // Hardware revision replies are ignored.
            if (blMessageArgs.Message.Datas.Any(x => x.item == Data.Item.SettingDongleHwVersion))
                return;

            // Any other reply is treated as a parameter value read.
            await BluetoothService_ConfigurationKeyRead(blMessageArgs);
        }

        /// <summary>
        /// Processes configuration key read messages and updates parameter values.
        /// </summary>
        private async Task BluetoothService_ConfigurationKeyRead(BluetoothMessageEventArgs blMessageArgs)
        {
            try
            {
                // A timeout flagged elsewhere consumes exactly one incoming key reply. It clears
                // the flag and the updating state, and the message is not processed.
                if (isTimedOut)
                {
                    isTimedOut = false;
                    IsUpdating = false;
                    return;
                }

                var device = SystemObservable.GetConfigDevice();

                foreach (var data in blMessageArgs.Message.Datas)
                {
                    switch (data.item)
                    {
                        case Data.Item.SettingConfigurationKey:
                            // A ConfigurationKey item in the reply means the device returned no
                            // parameter value. The first unconfirmed parameter is reported as the
                            // one that failed.
                            var param = device.Parameters.FirstOrDefault(x => !x.Confirmed);
                            var message = string.Format("CannotRetrieveParameter", param.Index);
                            UpdateMessage = message;
                            Log.Logger.Error(message);
                            return;

                        default:
                            //Match parameter to return message
                            var parameter = device.Parameters.FirstOrDefault(x => x.Index == (uint)data.item);

                            //Update value
                            if (parameter != null && ConfirmValue(data, parameter))
                            {
                                parameter.Confirmed = true;
                                break;
                            }
                            // One mismatching value abandons the rest of the message and stops the
                            // read chain, because no next request is sent.
                            UpdateMessage = string.Format("WrongValueRecieved", (int)data.item);
                            Log.Logger.Warning(UpdateMessage);
                            // Keeps the warning visible for 4 seconds before returning.
                            await Task.Delay(TimeSpan.FromSeconds(4));
                            return;
                    }
                }

                //Update progressbar
                int parameterCountConfirmed = device.Parameters.Count(x => x.Confirmed);
                // Progress is a count of confirmed parameters, not a percentage. With 3 of 10
                // confirmed, Progress is 3 and the message reports 3 and 10.
                Progress = parameterCountConfirmed;
                UpdateMessage = string.Format("ReadingParamInformation", parameterCountConfirmed, device.Parameters.Count);

                if (device.Parameters.All(x => x.Confirmed))
                {
                    //ALL CHANGES MADE - SEND SAVE AND EXIT
                    newDeviceId = device.Id;
                    // The finalize message is sent only once every parameter is confirmed.
                    bool configurationSaved;
                    try
                    {
                        configurationSaved = await bluetoothService.SendConfigurationFinalizeMessage((uint)device.Id);
                    }
                    catch (Exception ex)
                    {
                        Log.Logger.Error(ex, "Saving the configuration failed");
                        configurationSaved = false;
                    }
                    UpdateMessage = "ConfigurationDone";
                    ShowProgressBar = false;

                    // Polls until oldDeviceId equals newDeviceId. Each pass requests the
                    // configuration key again and waits one second; like the authorisation wait it
                    // gives up after 20 ticks. A failed save or an id the tool never reports is
                    // shown as a failed update.
                    int counter = 0;
                    while (configurationSaved && oldDeviceId != newDeviceId && counter < 20)
                    {
                        await bluetoothService.GetUpdatedConfigurationKey();
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        counter++;
                    }
                    if (!configurationSaved || oldDeviceId != newDeviceId)
                    {
                        ConfigurationMessage = GetLocalizedValue("configuration_updating_exception");
                        Log.Logger.Error($"The tool did not take configuration {newDeviceId}");
                    }
                    else
                    {
                        HasUpdate = false;
                    }
                    //CLOSE SESSION
                    oldDeviceId = null;
                    newDeviceId = null;
                    this.isConfiguring = false;
                    return;
                }

                // If parameters are still unconfirmed, the next one is requested. Its reply
                // re-enters this method through the message event, which continues the chain.
                await CheckSlaveUpdate(device.Parameters);
            }
            catch (Exception ex)
            {
                // Every failure is logged and swallowed here. The caller is an async void event
                // handler, so an escaping exception would not reach any awaiting code.
                Log.Logger.Error(ex, "No device object");
            }
        }

        /// <summary>
        /// Requests the next unconfirmed parameter from the device.
        /// </summary>
        private async Task CheckSlaveUpdate(List<ParameterObservable> parameters)
        {
            // Always picks the first unconfirmed parameter, so parameters are read in list order.
            var parameter = parameters.FirstOrDefault(x => !x.Confirmed);
            if (parameter == null)
                return;

            // The index goes through its string form. Enum.TryParse accepts any numeric string,
            // so an index that is not a named member of Data.Item is refused as well.
            if (Enum.TryParse(parameter.Index.ToString(), true, out Data.Item parameterIndex) && Enum.IsDefined(typeof(Data.Item), parameterIndex))
            {
                Msg msg = bluetoothService.GetMessage(Msg.Cmd.Get, bluetoothService.GetData(parameterIndex));

                await bluetoothService.SendMessageAsync(msg);
                // Sends the request first, then starts the timeout check for that same parameter.
                await WaitForConfigurationConfirmed(parameter);
                return;
            }
            ConfigurationMessage = string.Format("FailedToGetParameter", parameter.Index);
        }

        private async Task CreateArticleRevisionSerialMutationAsync(CreateUpdateArticleRevisionSerialMutationDto dto)
        {
            await apiService.CreateArticleRevisionSerialMutationAsync(dto);
        }

        private async Task CreateRescueToolAsync(CreateUpdateRescueToolDto dto)
        {
            await apiService.CreateRescueTool(dto);
        }

        /// <summary>
        /// Disconnects from the device and resets the connection state.
        /// </summary>
        private async Task DisconnectAsync()
        {
            // The device list is cleared before disconnecting. A fresh SystemObservable then
            // replaces all state from the previous connection.
            BluetoothDevices.Clear();
            await bluetoothService.Disconnect();
            SystemObservable = new SystemObservable();
            IsShowingPassKeyInput = false;
            IsConnected = false;
        }

        private async void SystemObservable_PropertyChanged(object sender, EventArgs e)
        {
            await Task.CompletedTask;
            if (((PropertyChangedEventArgs)e).PropertyName == "<unreadable>")
            {
                // Only statuses 0 and 1 change the colour. Any other value leaves it as it was.
                if (((SystemObservable)sender).DongleOperationalStatus == 0)
                {
                    UpdatePanelBackgroundColor = "<unreadable>";
                }
                else if (((SystemObservable)sender).DongleOperationalStatus == 1)
                {
                    UpdatePanelBackgroundColor = "<unreadable>";
                }
            }
        }

        /// <summary>
        /// Downloads the firmware file described by the given firmware information.
        /// </summary>
        private async Task<Stream> DownloadFirmware(FirmwareDto firmwareDto)
        {
            try
            {
                UpdateMessage = "<unreadable>";
                IsUpdating = true;
                return await apiService.DownloadFirmware(firmwareDto);
            }
            catch (Exception ex)
            {
                var message = string.Format("<unreadable>", firmwareDto.FirmwareType, firmwareDto.SwVersion);
                Log.Logger.Error(ex, message);
                UpdateMessage = message;
                // Keeps the error visible for 5 seconds before hiding the updating state.
                await Task.Delay(TimeSpan.FromSeconds(5));
                IsUpdating = false;
                // Rethrows, so the caller still sees the download failure after it is shown.
                throw;
            }
        }
    }
}
