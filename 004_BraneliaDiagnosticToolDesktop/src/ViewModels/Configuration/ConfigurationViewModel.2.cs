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
using Branelia.DiagnosticTool.Desktop.Model.ApiProcessFirmware;
using Branelia.DiagnosticTool.Essentials.Helpers;
using Microsoft.Win32;
using Serilog;
using Parameter = Branelia.DiagnosticTool.Desktop.DataAccess.Models.Parameter;
using SavedParameter = Branelia.DiagnosticTool.Desktop.DataAccess.Models.SavedParameter;
using Branelia.DiagnosticTool.Bootloader;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.Configuration
{
    public partial class ConfigurationViewModel : ViewModelBase
    {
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

        private void BluetoothService_DeviceFound(object sender, EventArgs e)
        {
            var blArgs = (BluetoothEventArgs)e;

            // Only the first entry of FoundDevices decides whether the batch is new; when it is,
            // every entry in the batch is added, so the other entries are never checked for
            // duplicates.
            if (!BluetoothDevices.Any(xx => xx.Name == blArgs.FoundDevices.First().Name && xx.Address == blArgs.FoundDevices.First().Address))
            {
                // The collection is bound to the UI, so it is changed on the dispatcher thread;
                // when there is no application or dispatcher, the add is skipped silently.
                Application.Current?.Dispatcher?.Invoke(() =>
                {
                    // The two-character suffix of each device name is passed along, so a name
                    // shorter than two characters throws here.
                    BluetoothDevices.AddRange(blArgs.FoundDevices.Select(x => new BluetoothDevice(x, x.Name.Substring(x.Name.Length - 2, 2))).ToList());
                });
            }
            // LastObserved is refreshed under syncLock for both new and known devices. The add
            // above runs outside this lock.
            lock (syncLock)
            {
                if (BluetoothDevices.Any(xx => xx.Name == blArgs.FoundDevices.First().Name && xx.Address == blArgs.FoundDevices.First().Address))
                {
                    var device = BluetoothDevices.First(xx => xx.Name == blArgs.FoundDevices.First().Name && xx.Address == blArgs.FoundDevices.First().Address);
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

        public ICommand ArticleAndSerial_EnterKeyDown => articleAndSerial_EnterKeyDown ?? (articleAndSerial_EnterKeyDown = new RelayCommand(PerformArticleAndSerial_EnterKeyDown));

        public ICommand Close_Click => close_Click ?? (close_Click = new RelayCommand(PerformClose_Click));

        public ICommand Proceed_Click => proceed_Click ?? (proceed_Click = new RelayCommand(PerformHandleArticleInput));
        #endregion

        #region Bluetooth Stuff
        #region Received Data
        private async Task BluetoothService_CredentialRead(BluetoothMessageEventArgs blMessageArgs)
        {
            if (!string.IsNullOrEmpty(blMessageArgs.DecryptedMessage))
            {
                // The decrypted credential message is a hex string read at fixed offsets.
                // Characters 24 to 35 hold the GATT address and characters 172 to 183 the DAV
                // address; each 12-character slice gives 6 bytes.
                var davAddressBytes = Bluetooth.Helpers.Encryption.StringToByteArray(blMessageArgs.DecryptedMessage.Substring(172, 12)).ToArray();
                var gattAddressBytes = Bluetooth.Helpers.Encryption.StringToByteArray(blMessageArgs.DecryptedMessage.Substring(24, 12)).ToArray();
                // Everything after character 184 is taken as the pass key, so the pass key length
                // follows the message length. A message shorter than 184 characters throws.
                var passKeyBytes = Bluetooth.Helpers.Encryption.StringToByteArray(blMessageArgs.DecryptedMessage.Substring(184, blMessageArgs.DecryptedMessage.Length - 184)).ToArray();
                // This call is not awaited, so the handler returns before the credentials are
                // stored, and a failure here does not reach this method.
                BraneliaService.AddCredentialsAsync(new Bluetooth.Model.Credentials(blMessageArgs.Sender, davAddressBytes, passKeyBytes, gattAddressBytes));
            }
        }

        private async Task BluetoothService_ConfigurationKeyRead(BluetoothMessageEventArgs blMessageArgs)
        {
            var connection = bluetoothService.GetConnection(blMessageArgs.Sender);
            var config = new ConfigObject();
            // The backup config is built from the credentials of the live connection. A connection
            // must exist for the sender before this event fires.
            config.Init(auth: connection.Credentials.Password, encryption: connection.Credentials.Key);
            config.OverrideGattAddress(connection.Credentials.GattAddress);
            await BraneliaService.SaveBackupOs(blMessageArgs.Sender, config);
        }

        private async Task BluetoothService_ParametersRead(BluetoothMessageEventArgs blMessgaeArgs)
        {
            // Only parameter 810 is handled. Its value is the decrypted text after the first 8
            // characters and becomes CurrentFirmwareVersion.
            if (blMessgaeArgs.ParameterId == 810)
            {
                var value = blMessgaeArgs.DecryptedMessage.Substring(8, blMessgaeArgs.DecryptedMessage.Length - 8);
                CurrentFirmwareVersion = value;
            }
        }

        /// <summary>
        /// Results are cached in ConfigurationStorage by article and revision. Without an article
        /// number, every configuration with its parameters is returned. With one, only the newest
        /// active revision is loaded, whatever revision is asked for.
        /// </summary>
        private async Task<ConfigurationObservable> LoadConfigurations(string articleNumber = null, string revisionNumber = null)
        {
            var db = new AppDbContext();

            var key = ConfigurationStorageKey(articleNumber, revisionNumber);

            // Storage is cleaned before the lookup, so an entry removed by the cleanup is loaded
            // again from the database.
            CleanConfigurationStorage();

            if (ConfigurationStorage.TryGetValue(key, out var storedConfigurations))
                return storedConfigurations;

            ConfigurationObservable configurationObservable;
            if (string.IsNullOrWhiteSpace(articleNumber))
            {
                var configs = db.Configurations.Include("Parameters");
                configurationObservable = new ConfigurationObservable(new ObservableCollection<DataAccess.Models.Configuration>(configs));
            }
            else
            {
                var context = new AppDbContext();

                // Only an article that is not deleted and is active matches. SingleOrDefault
                // throws if more than one such article has the number.
                var article = await context.Articles
                    .Include(x => x.ArticleRevisions.Select(r => r.Configurations.Select(s => s.Parameters.Select(q => q.Setting))))
                    .Include(x => x.ArticleRevisions.Select(r => r.Configurations.Select(c => c.Strategy)))
                    .SingleOrDefaultAsync(x => x.IsDeleted == false && x.IsActive == true && x.Number == articleNumber);

                if (article == null)
                    throw new ArgumentException($@"Article with number: ""{articleNumber}"" could not be located in the database");

                IEnumerable<ArticleRevision> configs;
                // The newest revision is picked by Added date among revisions that are active and
                // not deleted. revisionNumber only changes the wording of the error below.
                var latestRevision = article.ArticleRevisions
                    .Where(x => x.IsDeleted == false && x.IsActive)
                    .OrderByDescending(x => x.Added)
                    .FirstOrDefault();

                if (latestRevision == null)
                    throw new ArgumentException($@"Article ""{articleNumber}"" does not have a(n) {(revisionNumber == null ? "active revision" : "revision")} configured");

                configs = new[] { latestRevision };

                foreach (var config in configs)
                {
                    configurationObservable = new ConfigurationObservable(new ObservableCollection<DataAccess.Models.Configuration>(config.Configurations));

                    configurationObservable.ArticleNumber = article.Number;
                    configurationObservable.ArticleRevision = config.RevisionNumber;
                    configurationObservable.RevisionNumber = config.RevisionNumber;
                    configurationObservable.ArticleSerial = "-";
                    configurationObservable.ArticleSerialNumber = "-";
                    configurationObservable.SerialMasterSoftware = "-";

                    // Only the first serial mutation is used; its MasterSoftware may stay null.
                    if (config.ArticleSerialMutations.Any())
                    {
                        configurationObservable.ArticleSerialNumber = (config.ArticleSerialMutations.FirstOrDefault()?.Mutation ?? "-");
                        configurationObservable.SerialMasterSoftware = (config.ArticleSerialMutations.FirstOrDefault()?.MasterSoftware ?? null);
                    }

                    if (config.Firmware != null)
                    {
                        // The download URI is fetched without waiting, so the observable is
                        // returned before FirmwareUpdateFileUri or EscFirmwareUpdateFileUri is
                        // set, and any error in this task is never observed.
                        _ = Task.Run(async () =>
                        {
                            switch (config.Firmware.Type)
                            {
                                case FirmwareType.BluetoothDongle:
                                    configurationObservable.FirmwareUpdateFileUri = await BraneliaService.GetFirmwareDownloadPath(config.Firmware.Id);
                                    break;
                                case FirmwareType.ESC:
                                    configurationObservable.EscFirmwareUpdateFileUri = await BraneliaService.GetFirmwareDownloadPath(config.Firmware.Id);
                                    break;
                            }
                        });
                    }

                    // Dictionary.Add throws on a duplicate key. The lookup above must miss for the
                    // same key, which holds only while ConfigurationStorageKey maps its inputs the
                    // same way each time.
                    ConfigurationStorage.Add(ConfigurationStorageKey(article.Number, config.RevisionNumber), configurationObservable);
                    if (config.RevisionNumber == revisionNumber)
                    {
                        return configurationObservable;
                    }
                }

                // This is reached when the requested revision is not the newest one. The result is
                // found only when the key built from the requested arguments equals the stored
                // key.
                if (ConfigurationStorage.TryGetValue(key, out storedConfigurations))
                    return storedConfigurations;
            }

            // The fallback is an empty set of configurations, not null.
            configurationObservable = new ConfigurationObservable(new ObservableCollection<DataAccess.Models.Configuration>());
            return configurationObservable;
        }

        private async Task StartUpdatingConfig()
        {
            ShowLoading = true;
            IsWriting = true;

            try
            {
                // The parameters are copied first, so CheckSlaveUpdate works on a snapshot of
                // Config.Parameters.
                var parameters = Config.Parameters.ToList();
                await CheckSlaveUpdate(parameters);
            }
            catch
            {
                // Any failure, including a null Config, ends in the same generic error. The flags
                // are reset in finally either way.
                UserInfoService.DisplayError(Lang.t("report_failed_to_create_report"), Lang.t("fail"), MessageBoxButton.OK);
            }
            finally
            {
                IsWriting = false;
                ShowLoading = false;
            }
        }

        private async Task UploadConfiguration()
        {
            AnalyticsService.TrackEvent("ManualUpload");
            ShowLoading = true;
            IsWriting = true;

            try
            {
                if (Config != null && ArticleNumberReadFromDevice != null)
                {
                    var configObj = new ConfigObject();
                    configObj.Init();

                    // Letter conversions are applied to values read from the device. The null
                    // checks on the last two arguments come after the same values have already
                    // been converted in the earlier arguments.
                    configObj.CreateNew((ArticleNumberReadFromDevice.TryToLetterString()).ToLetter(), ConfigurationNumberReadFromDevice.TryToLetterString(),  // Article, revision
                        SerialReadFromDevice.TryToLetterString().ToLetter(), // Serial
                        FirmWareReadFromDevice.TryToLetterString().ToLetter(),  // Software
                        ArticleNumberReadFromDevice == null ? "NOARTICLE" : ArticleNumberReadFromDevice.TryToLetterString().ToLetter(), // Article
                        SerialReadFromDevice == null ? "NOSERIAL" : SerialReadFromDevice.TryToLetterString().ToLetter()); // Serial

                    SerialCommunicationService.AddDataToSerialPortOutput($"Parameters that were read from device:");
                    foreach (var param in Parameters)
                    {
                        configObj.AddRecord(new ParameterObject((Int16)param.ParameterId, param.Pattern, param.Value.ToString().ToLetter()));
                        SerialCommunicationService.AddDataToSerialPortOutput($"ParamId:{param.ID} = {param.Value}");
                    }
                    var sfd = new SaveFileDialog();
                    // The date text depends on the current culture. Only slashes and colons are
                    // removed, so spaces and other separators stay in the file name.
                    string date = DateTime.Now.ToString();
                    date = date.Replace("/", "");
                    date = date.Replace(":", "");
                    // The article number appears twice in the file name, both times in the same
                    // form.
                    string filename = "ART" + ArticleNumberReadFromDevice.TryToLetterString() + "_" + ArticleNumberReadFromDevice.TryToLetterString() + "_SERNR" + SerialReadFromDevice.TryToLetterString() +
                        "_SW" + FirmWareReadFromDevice.TryToLetterString() + "_VER" + VersionReadFromDevice.TryToLetterString() + "_" + date + "_EXPORT";
                    sfd.FileName = filename;
                    // The export folder is created before the dialog opens, so the dialog can
                    // start in it.
                    string directory = @"C:\DiagnosticTool\ExportFiles";
                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);
                    sfd.InitialDirectory = @"C:\DiagnosticTool\ExportFiles";

                    if (sfd.ShowDialog() == true && sfd.FileName.Length > 0)
                    {
                        configObj.Save(sfd.FileName);
                    }
                }
                else
                {
                    UserInfoService.DisplayError(Lang.t("no_bluetooth_cable_connected"), Lang.t("error"), MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Failed to create upload");
                UserInfoService.DisplayError(Lang.t("failed_to_create_upload"), Lang.t("fail"), MessageBoxButton.OK);
            }
            finally
            {
                IsWriting = false;
                ShowLoading = false;
            }
        }
        private async Task TimedOutCheckIfDoneUpdating(ParameterObservable parameterObservable)
        {
            // Waits 3 s without the UI context. Parameter 20 is then written with the
            // communication id only when that id is positive.
            await Task.Delay(3000).ConfigureAwait(false);

            if (parameterObservable != null && parameterObservable.CommunicationId > 0)
            {
                // Dispatcher.Invoke with an async lambda returns the Task, and that Task is
                // awaited here. When there is no application or dispatcher, the null result makes
                // the await throw.
                await Application.Current?.Dispatcher?.Invoke(async () =>
                {
                    // Id 20 is queued in delayedOutParamIds for the length of the write, so other
                    // code can tell that this write is a delayed one.
                    delayedOutParamIds.Enqueue(20);
                    await Write(new List<Parameter> { new Parameter(Id: 20, value: parameterObservable.CommunicationId.ToString(), pattern: PatternType.U) });
                    delayedOutParamIds.Dequeue();
                });
            }
        }

        /// <summary>
        /// Values are parsed with the invariant culture, so a decimal point is always '.'. Patterns
        /// other than those listed throw.
        /// </summary>
        private Variant GetVariant(ParameterObservable parameter)
        {
            var variant = new Variant();
            switch (parameter.Pattern)
            {
                case PatternType.Int:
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

        private bool ConfirmValue(Data data, ParameterObservable parameter)
        {
            switch (parameter.Pattern)
            {
                case PatternType.Int:
                    return int.Parse(parameter.Value, CultureInfo.InvariantCulture) == data.Variant.I;
                case PatternType.UChar:
                    return uint.Parse(parameter.Value, CultureInfo.InvariantCulture) == data.Variant.U;
                case PatternType.Float:
                    // Floats are compared by relative difference against their mean: 100 and 100.5
                    // differ by about 0.4 %, so they are accepted. An expected value of 0 is
                    // always accepted.
                    float flt = float.Parse(parameter.Value, CultureInfo.InvariantCulture);
                    var diff = data.Variant.Flt - flt;
                    var avg = (data.Variant.Flt + flt) / 2;
                    // When both values are 0, avg is 0 and the result is NaN. The flt == 0 check
                    // returns true before that matters.
                    var test2 = Math.Abs(diff / avg) * 100;
                    if (flt == 0 /*Workaround to allow 0 as pressure to be written to quick pressure setting*/ || test2 < 1) return true; //Diff in accepted range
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

        private async Task PairToSelectedDevice()
        {
            ShowLoading = true;

            // The short delay lets the loading indicator show before pairing starts.
            await Task.Delay(100);

            try
            {
                // The service is created from the selected device address and the typed pass key
                // or MAC. A null SelectedDevice throws and is caught below.
                this.bluetoothService = new BluetoothService(SelectedDevice.Address, PassKeyOrMacAddress);
                WireBluetoothEvents(bluetoothService);
                await this.StartUpdatingConfig();
            }
            catch
            {
                UserInfoService.DisplayError(Lang.t("pair_failed_try_again"), Lang.t("fail"), MessageBoxButton.OK);
                // Disconnect is not awaited here.
                Disconnect();
            }
            finally
            {
                ShowLoading = false;
            }
        }

        private async Task Disconnect()
        {
            IsConnecting = false;

            ShowUpdatePickScreen();

            // Every handler is unwired before Exit, so a late event cannot reach this view model
            // once the service is gone.
            if (bluetoothService != null)
            {
                bluetoothService.OnClientConnected -= OnDeviceConnected;
                bluetoothService.OnConnectionTerminated -= OnDeviceTerminated;
                bluetoothService.OnMultipleDataCRCCheckError -= OnDataError;
                bluetoothService.OnMessageError -= OnMessageError;
                bluetoothService.OnCredentialRead -= BluetoothService_CredentialRead;
                bluetoothService.OnConfigurationKeyRead -= BluetoothService_ConfigurationKeyRead;
                bluetoothService.OnParameterRead -= BluetoothService_ParametersRead;

                bluetoothService.Exit();
                bluetoothService = null;
            }
        }
        #endregion Pairing
        #endregion

        #region Input from Barcode or Keyboard
        private void FillArticleNumber()
        {
            ArticleAndSerialText = string.Empty;
            ArticleAndSerialErrorText = string.Empty;
            ArticleAndSerialRemarkText = string.Empty;
            IsShowingArticleInput = true;
        }

        private async Task HandleArticleInput()
        {
            if (await ValidateInput())
            {
                // Credentials are looked up by the selected device name, not by the article that
                // was entered. A null SelectedDevice throws here.
                Credentials = await LoadCredentials();

                IsShowingArticleInput = false;
                IsConnecting = true;

                var blIdentifier = Credentials?.DavAddress;

                if (Credentials != null && blIdentifier != null)
                {
                    this.bluetoothService = new BluetoothService(blIdentifier: blIdentifier, blAddress: Credentials.PassKey, encryptKey: Credentials.Key, gattAddress: Credentials.GattAddress);
                    WireBluetoothEvents(bluetoothService);
                    await this.StartUpdatingConfig();
                }
                else
                {
                    Log.Logger.Error("could not load bluetooth credentials");
                }
            }
        }

        private async Task ArticleAndSerial_KeyDown(object sender, KeyEventArgs e)
        {
            ArticleAndSerialErrorText = "";
            var receivedSerial = ArticleAndSerialText;

            // A barcode scan ending in Enter takes priority over the typed text.
            if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(BarcodedSerial))
            {
                receivedSerial = BarcodedSerial;
            }

            if (!string.IsNullOrWhiteSpace(receivedSerial))
            {
                using (var connection = new SqlConnection(ConnectionService.GetMainDatabaseConnectionString()))
                {
                    connection.Open();
                    using var queryArticleNumberCommand = new SqlCommand("GetConfigurationInformationFromSerialNr", connection);
                    queryArticleNumberCommand.CommandType = CommandType.StoredProcedure;
                    var parameters = new List<SqlParameter>
                         {
                             new SqlParameter { ParameterName = "@SerialNumber", Value = receivedSerial, DbType = DbType.String }
                         };
                    queryArticleNumberCommand.Parameters.AddRange(parameters.ToArray());

                    try
                    {
                        Log.Information(string.Format("Serial: {0}", receivedSerial));
                        var foundArticle = false;


                        // The begin/end pattern is polled every 100 ms, so the UI thread is not
                        // blocked while the stored procedure runs.
                        IAsyncResult asyncResult = queryArticleNumberCommand.BeginExecuteReader();

                        while (!asyncResult.IsCompleted)
                        {

                            await Task.Delay(100);
                        }

                        SqlDataReader reader = queryArticleNumberCommand.EndExecuteReader(asyncResult);

                        if (reader.HasRows)
                        {
                            // Only the first row is used; break stops after one article is
                            // handled.
                            while (reader.Read())
                            {
                                ArticleAndSerialText = (string)reader["ArticleNumber"];
                                ArticleAndSerialErrorText = "";
                                ArticleAndSerialRemarkText = $"{Lang.t("change_serial_for")} {receivedSerial}";
                                Log.Information(string.Format("Found article: {0}", (string)reader["ArticleNumber"]));
                                foundArticle = true;
                                await HandleArticleInput();
                                break;
                            }

                        }

                        if (!foundArticle)
                        {
                            ArticleAndSerialText = "";
                            ArticleAndSerialErrorText = Lang.t("serial_not_found");
                            ArticleAndSerialRemarkText = "";
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every failure, including one raised inside HandleArticleInput, shows the
                        // same database error text.
                        ArticleAndSerialText = "";
                        ArticleAndSerialErrorText = "Error connecting to Database.";
                    }

                    connection.Close();
                }
            }
        }

        private void PerformClose_Click()
        {
            System.Windows.Application.Current.Shutdown();
        }

        private async void PerformHandleArticleInput()
        {
            await HandleArticleInput();

            // The device is disconnected 10 s after the article is handled, even when that failed.
            await Task.Delay(new TimeSpan(0, 0, 10));
            await Disconnect();
        }

        private async Task<bool> ValidateInput()
        {
            //Just a numeric value
            //Pattern 1: W+-- length is not important, stared with alpha chars, could include a dash
            //Pattern 2: .+-- length is not important, stared with alpha chars, could include a dash
            //Pattern 3: [0-9]+-- length is not important, starts with a numeric

            //All other will be discarded
            //Examples: 
            //valid: 7038154
            //valid: 10-138164
            //valid: WAAA123499-100
            //invalid: 28213-
            var valid = Regex.IsMatch(ArticleAndSerialText, @"(^\d+$)|(^[a-zA-Z0-9]{1,5}-{1}.+$)");

            if (valid == true)
            {
                ArticleAndSerialErrorText = string.Empty;
                ArticleAndSerialRemarkText = string.Empty;
            }
            else
            {
                ArticleAndSerialErrorText = Lang.t("error_article_serial");
                ArticleAndSerialRemarkText = string.Empty;
            }

            return await Task.FromResult(valid);
        }
        #endregion Input from Barcode or Keyboard

        #region Storage methods
        public async System.Threading.Tasks.Task EraseBlueToothCredentials()
        {
            using (var connection = new SqlConnection(ConnectionService.GetMainDatabaseConnectionString()))
            {
                connection.Open();
                using var command = new SqlCommand("EraseBlueToothCredentials", connection) { CommandType = CommandType.StoredProcedure };
                try
                {
                    command.ExecuteNonQuery();
                    UserInfoService.DisplaySuccess(Lang.t("encryption_cleared"));
                }
                catch (Exception e)
                {
                    UserInfoService.DisplayError(e.Message);
                }
                connection.Close();
            }
        }

        public async System.Threading.Tasks.Task CreateRescueTool(CreateUpdateRescueToolDto dto)
        {
            using (var connection = new SqlConnection(ConnectionService.GetMainDatabaseConnectionString()))
            {
                connection.Open();

                using var command = new SqlCommand("CreateRescueTool", connection) { CommandType = CommandType.StoredProcedure };

                // AddWithValue with a null value sends no value, so the stored procedure must give
                // @Name and @PinCode defaults or reject them.
                command.Parameters.AddWithValue("@RescueToolNumber", dto.Number);
                command.Parameters.AddWithValue("@Name", dto.Name);
                command.Parameters.AddWithValue("@PinCode", dto.PinCode);

                // Optional ids are left out when null, so the procedure falls back to its own
                // defaults for them.
                if (dto.MasterSoftwareId != null)
                {
                    command.Parameters.AddWithValue("@MasterSoftwareId", dto.MasterSoftwareId);
                }

                if (dto.MotorSoftwareId != null)
                {
                    command.Parameters.AddWithValue("@MotorSoftwareId", dto.MotorSoftwareId);
                }

                if (dto.GuiSoftwareId != null)
                {
                    command.Parameters.AddWithValue("@GuiSoftwareId", dto.GuiSoftwareId);
                }

                command.Parameters.AddWithValue("@FirmwareId", dto.FirmwareId);

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SqlException e)
                {
                    Log.Logger.Error(e, $"Couldn't create rescue tool Number: {dto.Number} Name: {dto.Name}");
                    UserInfoService.DisplayError(e.Message);
                }
                connection.Close();
            }
        }

        public async Task CreateArticleRevisionSerialMutation(CreateUpdateArticleRevisionSerialMutationDto dto)
        {
            using (var connection = new SqlConnection(ConnectionService.GetMainDatabaseConnectionString()))
            {
                connection.Open();

                using var command = new SqlCommand("CreateArticleRevisionSerialMutation", connection) { CommandType = CommandType.StoredProcedure };

                command.Parameters.AddWithValue("@ArticleRevisionId", dto.ArticleRevisionId);
                command.Parameters.AddWithValue("@ArticleMutation", dto.Mutation);

                if (dto.MasterSoftwareId != null)
                {
                    command.Parameters.AddWithValue("@MasterSoftwareId", dto.MasterSoftwareId);
                }

                if (dto.MotorSoftwareId != null)
                {
                    command.Parameters.AddWithValue("@MotorSoftwareId", dto.MotorSoftwareId);
                }

                if (dto.GuiSoftwareId != null)
                {
                    command.Parameters.AddWithValue("@GuiSoftwareId", dto.GuiSoftwareId);
                }

                if (dto.FirmwareId != null)
                {
                    command.Parameters.AddWithValue("@FirmwareId", dto.FirmwareId);
                }

                command.Parameters.AddWithValue("@Remark", dto.Remark);

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SqlException e)
                {
                    UserInfoService.DisplayError(e.Message);
                }
                connection.Close();
            }
        }
        #endregion Storage methods
        private async Task<Credentials> LoadCredentials()
        {
            // Credentials is cleared first, so a failed load leaves no stale credentials behind.
            Credentials = null;

            return await BraneliaService.GetCredentialsAsync(SelectedDevice.Name);
        }

        #region FirmwareUpdate
        private async Task<Stream> DownloadFirmwareAsync(FirmwareDto firmwareDto)
        {
            var url = "";
            // Any firmware type not listed leaves url empty, and the request goes to the base URL
            // followed by the id.
            switch (firmwareDto.Type)
            {
                case FirmwareType.BluetoothDongle:
                    url = "/DocumentManager/DownloadBluetoothBootloader?bootloaderid=";
                    break;
                case FirmwareType.ESC:
                    url = "/DocumentManager/DownloadMotorControllerBootloader?bootloaderid=";
                    break;
            }
            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, AppConfigReader.Instance.BackendBaseUrl + url + firmwareDto.Id))
                using (var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    var stream = new MemoryStream();
                    await response.Content.CopyToAsync(stream);
                    stream.Position = 0;
                    return stream;
                }
            }
        }

        private async Task UpdateBluetoothFirmware()
        {
            await this.StartUpdatingConfig();
        }

        private async Task UpdateEscFirmware()
        {
            await this.StartUpdatingConfig();
        }


        public void ShowForceUpdate()
        {
            IsShowingForceUpdate = true;
        }
        public void CancelShowForceUpdate()
        {
            IsShowingForceUpdate = false;
        }
        private async Task ForceUpdateBluetoothFirmware()
        {
            //Update the config with the correct config for making sure the right firmware is being retrieved
            if (Config != null && Config.ParameterList != null && Parameters != null)
            {
                // The list is cleared and then filled from Parameters, which has the fetched
                // parameters appended; earlier entries in Parameters are added again.
                Config.ParameterList.Clear();

                var paramService = new FirmwareUpdateParameterService(new AppDbContext());
                var sapParams = await paramService.GetSAPWriteParameters();

                foreach (var param in sapParams)
                {
                    var paramTest = new ParameterTest();
                    paramTest.ID = param.Id;
                    paramTest.Value = param.Value;
                    paramTest.ParameterId = param.Id;
                    paramTest.Pattern = param.Pattern;

                    Parameters.Add(paramTest);
                }
                Config.ParameterList.AddRange(Parameters);
            }
            await this.StartUpdatingConfig();
        }

        private async Task ForceUpdateEscFirmWare()
        {
            //Update the config with the correct config for making sure the right firmware is being retrieved
            if (Config != null && Config.ParameterList != null && Parameters != null)
            {
                // This is the same rebuild as the Bluetooth path, but it takes the power
                // parameters instead of the write parameters.
                Config.ParameterList.Clear();
                var paramService = new FirmwareUpdateParameterService(new AppDbContext());
                var sapParams = await paramService.GetSAPPowerParameters();
                foreach (var param in sapParams)
                {
                    var paramTest = new ParameterTest
                    {
                        ID = param.Id,
                        Value = param.Value,
                        ParameterId = param.Id,
                        Pattern = param.Pattern
                    };

                    Parameters.Add(paramTest);
                }
                Config.ParameterList.AddRange(Parameters);
            }
            await this.StartUpdatingConfig();
        }
        #endregion
    }
}
