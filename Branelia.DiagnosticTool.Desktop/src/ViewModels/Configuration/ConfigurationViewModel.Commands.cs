/*
 * Holds the configuration screen's force-update fields, the Bluetooth device-found handler, its
 * command properties, value conversion and checks for device parameters, and handlers for the pass
 * key, article input and force update dialogs. Discovered devices go into BluetoothDevices under
 * syncLock, and additions run on the UI dispatcher. For parameters, GetVariant turns a parameter's
 * text into a Variant by its pattern, and ConfirmValue compares a received Data's variant with
 * that same text. Article input is handled by awaiting OnArticleAndSerialTextInputKeyDown with
 * null, waiting ten seconds and then disconnecting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Bluetooth;
using Branelia.DiagnosticTool.Bluetooth.Model;
using Branelia.DiagnosticTool.Desktop.DataAccess.Models;
using Microsoft.Win32;
using Serilog;
using Branelia.DiagnosticTool.Bootloader;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.Configuration
{
    public partial class ConfigurationViewModel : ViewModelBase
    {
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public string ForceUpdateFirmwareVersion
        {
            get => forceUpdateFirmwareVersion;
            set
            {
                forceUpdateFirmwareVersion = value;
                RaisePropertyChanged("ForceUpdateFirmwareVersion");
            }
        }

        public string ForceFirmwareUpdateMessage
        {
            get => forceFirmwareUpdateMessage;
            set
            {
                forceFirmwareUpdateMessage = value;
                RaisePropertyChanged("ForceFirmwareUpdateMessage");
            }
        }

        /// <summary>
        /// Adds a device only when no entry matches both name and address, then refreshes that
        /// entry's LastObserved time.
        /// </summary>
        private void BluetoothService_DeviceFound(object sender, EventArgs e)
        {
            // This is a hard cast, so any other EventArgs type throws InvalidCastException.
            var blArgs = (BluetoothEventArgs)e;

            // The check, the add and the LastObserved refresh run under syncLock, as the device
            // list watcher's removals do, so no other event enumerates the list while it changes.
            lock (syncLock)
            {
                if (!BluetoothDevices.Any(xx => xx.Name == blArgs.DeviceName && xx.BluetoothAddress == blArgs.BluetoothAddress))
                {
                    // Dispatcher.Invoke is synchronous, so the add finishes before the lookup
                    // below. The collection is changed on the UI thread.
                    Application.Current?.Dispatcher?.Invoke(() =>
                    {
                        BluetoothDevices.Add(new BluetoothDevice { Name = blArgs.DeviceName, BluetoothAddress = blArgs.BluetoothAddress });
                    });
                }
                // When there is no Application or dispatcher, nothing was added and this check
                // skips the timestamp for a new device.
                if (BluetoothDevices.Any(xx => xx.Name == blArgs.DeviceName && xx.BluetoothAddress == blArgs.BluetoothAddress))
                {
                    var device = BluetoothDevices.First(xx => xx.Name == blArgs.DeviceName && xx.BluetoothAddress == blArgs.BluetoothAddress);
                    device.LastObserved = DateTime.Now;
                }
            }
        }

        #region Commands

        public ICommand GetConfigurationCommand { get; set; }

        public ICommand EraseDeviceCommand { get; set; }

        public ICommand StartUpdatingCommand { get; set; }

        public ICommand PairToSelectedDeviceCommand { get; set; }

        public ICommand FillPassKeyCommand { get; set; }

        public ICommand CancelFillPassKeyCommand { get; set; }

        public ICommand DisconnectCommand { get; set; }

        public ICommand FillArticleNumberCommand { get; set; }

        public ICommand FillEmptyTestDataCommand { get; set; }

        public ICommand ShowForceUpdateCommand { get; set; }

        public ICommand CancelShowForceUpdateCommand { get; set; }

        public ICommand ForceBluetoothFirmwareUpdateCommand { get; set; }

        public ICommand ForceEscFirmwareUpdateCommand { get; set; }

        /// <summary>
        /// The command is created on the first get and cached in close_Click, so later gets return
        /// the same instance.
        /// </summary>
        public ICommand Close_Click => close_Click ?? (close_Click = new RelayCommand(PerformClose_Click));

        public ICommand Proceed_Click => proceed_Click ?? (proceed_Click = new RelayCommand(PerformHandleArticleInput));
        #endregion

        #region Bluetooth Stuff
        #region Received Data
        private Variant GetVariant(ParameterObservable parameter)
        {
            var variant = new Variant();
            switch (parameter.Pattern)
            {
                case PatternType.Int:
                    // The invariant culture makes "1.5" parse the same way on every system locale.
                    variant.I = int.Parse(parameter.Value, CultureInfo.InvariantCulture);
                    break;
                case PatternType.UChar:
                    variant.U = uint.Parse(parameter.Value, CultureInfo.InvariantCulture);
                    break;
                case PatternType.Float:
                    variant.Flt = float.Parse(parameter.Value, CultureInfo.InvariantCulture);
                    break;
                case PatternType.Double:
                    variant.Dbl = double.Parse(parameter.Value, CultureInfo.InvariantCulture);
                    break;
                case PatternType.String:
                case PatternType.String16:
                    variant.Str = parameter.Value;
                    break;
                default:
                    throw new NotImplementedException($"PatternType.{parameter.Pattern} - Not supported pattern");
            }
            return variant;
        }

        /// <summary>
        /// Int, UChar, Double and string patterns need exact equality. Float accepts a relative
        /// difference under one percent of the mean of the two values.
        /// </summary>
        private bool ConfirmValue(Data data, ParameterObservable parameter)
        {
            switch (parameter.Pattern)
            {
                case PatternType.Int:
                    return int.Parse(parameter.Value, CultureInfo.InvariantCulture) == data.Variant.I;
                case PatternType.UChar:
                    return uint.Parse(parameter.Value, CultureInfo.InvariantCulture) == data.Variant.U;
                case PatternType.Float:
                    float flt = float.Parse(parameter.Value, CultureInfo.InvariantCulture);
                    // For example, written 100 and read 100.5 gives diff 0.5 and avg 100.25, about
                    // 0.5 percent, which is accepted. Read 102 gives 2 over 101, about 1.98
                    // percent, which is rejected.
                    var diff = data.Variant.Flt - flt;
                    var avg = (data.Variant.Flt + flt) / 2;
                    var differencePercent = Math.Abs(diff / avg) * 100;
                    // A written zero is accepted whatever value was read back.
                    if (flt == 0 /*Workaround to allow 0 as pressure to be written to quick pressure setting*/ || differencePercent < 1) return true; //Diff in accepted range
                    return false;
                case PatternType.Double:
                    return double.Parse(parameter.Value, CultureInfo.InvariantCulture) == data.Variant.Dbl;
                case PatternType.String:
                case PatternType.String16:
                    return parameter.Value == data.Variant.Str;
                default:
                    Log.Logger.Error($"PatternType.{parameter.Pattern} - Not supported pattern");
                    throw new NotImplementedException($"PatternType.{parameter.Pattern} - Not supported pattern");
            }
        }
        #endregion Received Data

        #region Pairing

        /// <summary>
        /// The method awaits nothing. It clears the old entry before the input is shown.
        /// </summary>
        private async void FillPassKey()
        {
            PassKeyOrMacAddress = string.Empty;
            IsShowingPassKeyInput = true;
        }

        private void CancelFillPassKey()
        {
            PassKeyOrMacAddress = string.Empty;
            IsShowingPassKeyInput = false;
        }

        #endregion Pairing
        #endregion

        #region Input from Barcode or Keyboard
        /// <summary>
        /// Clears the previous text, error and remark, so the input opens empty.
        /// </summary>
        private void FillArticleNumber()
        {
            ArticleAndSerialText = string.Empty;
            ArticleAndSerialErrorText = string.Empty;
            ArticleAndSerialRemarkText = string.Empty;
            IsShowingArticleInput = true;
        }

        /// <summary>
        /// Shutdown ends the whole application, not just this view.
        /// </summary>
        private void PerformClose_Click()
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// The ten-second wait and the disconnect happen whatever the input handler decided.
        /// </summary>
        private async void PerformHandleArticleInput()
        {
            await OnArticleAndSerialTextInputKeyDown(null);

            await Task.Delay(new TimeSpan(0, 0, 10));
            await DisconnectAsync();
        }

        /// <summary>
        /// The result comes back as an already completed task. On failure, the side effect is a
        /// localized error text.
        /// </summary>
        private async Task<bool> ValidateInput()
        {
            // Article, revision and serial as the article input takes them: one to eight digits,
            // '/', one to fifty characters, '/', one to twenty characters.
            //Examples: 
            //valid: 12345/B/SN001
            //invalid: 12345/B
            // A box never typed in (Enter on the article input) holds no text and is invalid.
            var valid = Regex.IsMatch(ArticleAndSerialText ?? string.Empty, @"^\d{1,8}\/[^\/]{1,50}\/[^\/]{1,20}$");

            if (valid)
            {
                ArticleAndSerialErrorText = string.Empty;
                ArticleAndSerialRemarkText = string.Empty;
            }
            else
            {
                // The message comes from the globalized resource "error_article_serial" in the
                // current language.
                ArticleAndSerialErrorText = WPFSharp.Globalizer.GlobalizedApplication.Instance.GetResource("error_article_serial").ToString();
                ArticleAndSerialRemarkText = string.Empty;
            }

            return await Task.FromResult(valid);
        }
        #endregion Input from Barcode or Keyboard

        #region FirmwareUpdate
        /// <summary>
        /// Sets only the flag that shows the force update dialog. CancelShowForceUpdate clears it
        /// again.
        /// </summary>
        public void ShowForceUpdate()
        {
            IsShowingForceUpdate = true;
        }
        public void CancelShowForceUpdate()
        {
            IsShowingForceUpdate = false;
        }
        #endregion
    }
}
