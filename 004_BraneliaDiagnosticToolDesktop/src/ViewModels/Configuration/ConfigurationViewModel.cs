using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Bluetooth;
using Branelia.DiagnosticTool.Bluetooth.BluetoothFirmware.Model;
using Branelia.DiagnosticTool.Bluetooth.Enums;
using Branelia.DiagnosticTool.Bluetooth.Model;
using Branelia.DiagnosticTool.Core;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.DataAccess.Models;
using Branelia.DiagnosticTool.Desktop.Messages;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Desktop.Views.Configuration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Globalizer = WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.Configuration
{
    public partial class ConfigurationViewModel : ViewModelBase
    {
        #region Constructor

        private readonly SessionData sessionData;

        private ApiService apiService;
        private readonly BluetoothService bluetoothService;
        private readonly ConfigurationService configurationService;

        private bool isAuthorizing = false;
        private bool isConfiguring = false;
        private Credentials credentialsBeforeUpdate;
        private Credentials credentialsAfterUpdate;
        private bool isAuthorised = false;
        private bool isNewDevice = false;

        public int? oldDeviceId;
        public int? newDeviceId;

        private Thread deviceListWatcher;

        public ConfigurationViewModel(SessionData sessionData, ApiService apiService, BluetoothService bluetoothService, ConfigurationService configurationService)
		{
			sessionData.User.Role = Constants.STATION_ROLE;
			bluetoothService.StartScanning();

			this.sessionData = sessionData;
            this.apiService = apiService;
            this.bluetoothService = bluetoothService;
            this.configurationService = configurationService;

            bluetoothService.DeviceFound += BluetoothService_DeviceFound;
            bluetoothService.Disconnected += BluetoothService_Disconnected;
            bluetoothService.OnRead += BluetoothService_OnRead;
            bluetoothService.OnAuthRead += BluetoothAuthManager_OnRead;
            bluetoothService.OnEscBoot += BluetoothService_OnEscBoot;
            bluetoothService.OnBluetoothFirmwareRead += BluetoothService_OnBluetoothFirmwareRead;

            bluetoothService.BluetoothFirmwareService.OnStartUpdate += BluetoothService_OnFirmwareStartUpdate;
            bluetoothService.BluetoothFirmwareService.OnProgressUpdate += BluetoothService_OnFirmwareProgressUpdate;
            bluetoothService.BluetoothFirmwareService.OnFinishUpdate += BluetoothService_OnFirmwareFinishUpdate;
            bluetoothService.BluetoothFirmwareService.OnEraseUpdate += BluetoothService_OnFirmwareEraseUpdate;
            bluetoothService.BluetoothFirmwareService.OnUpdateError += BluetoothService_OnFirmwareUpdateError;
            bluetoothService.BluetoothFirmwareService.OnReset += BluetoothFirmwareService_OnReset;

            bluetoothService.EscFirmwareService.OnStartUpdate += EscService_OnFirmwareStartUpdate;
            bluetoothService.EscFirmwareService.OnProgressUpdate += EscService_OnFirmwareProgressUpdate;
            bluetoothService.EscFirmwareService.OnEraseUpdate += EscService_OnFirmwareEraseUpdate;
            bluetoothService.EscFirmwareService.OnUpdateError += EscService_OnFirmwareUpdateError;
            bluetoothService.EscFirmwareService.OnReset += EscFirmwareService_OnReset;

            SystemObservable.PropertyChanged += Dongle_OnOperationalStatusChange;

            MessengerInstance.Register<StartConfigurationUpdateMessage>(this, StartUpdateNewTool);

            ErrorMessageDoesNotMeetRequirement = Globalizer.GlobalizedApplication.Instance.GetResource("error_doesNotMeetRequirement").ToString();
            GetConfigurationCommand = new RelayCommand(async () =>
            {
                bool serialNumberCorrect = true;
                if (IsFabricationEngineer)
                {
                    GetValidateSerialNumberManagementResult result = await apiService.GetValidateSerialNumberManagementResultAsync(selectedConfiguration.Article, selectedConfiguration.Serial);
                    switch (result)
                    {
                        case GetValidateSerialNumberManagementResult.AlreadyExists:
                            ArticleAndSerialRemarkText = Globalizer.GlobalizedApplication.Instance.GetResource("warning_alreadyExists").ToString();
                            ArticleAndSerialErrorText = string.Empty;
                            return;
                        case GetValidateSerialNumberManagementResult.Error:
                            ArticleAndSerialRemarkText = string.Empty;
                            ArticleAndSerialErrorText = Globalizer.GlobalizedApplication.Instance.GetResource("error_somethingWentWentWrong").ToString();
                            return;
                        case GetValidateSerialNumberManagementResult.Valid:
                            serialNumberCorrect = true;
                            break;
                        default:
                            break;
                    }
                }

                if (!serialNumberCorrect)
                    return;

                bluetoothService.SetNewStation();

                IsBusy = true;
                await GetConfiguration();
            });

            EraseDeviceCommand = new RelayCommand(async () =>
            {
                string message = string.Empty;

                if (IsConnected)
                {
                    if (DongleOperationalStatus != Bluetooth.Enums.DongleOperationalStatus.Normal &&
                        DongleOperationalStatus != Bluetooth.Enums.DongleOperationalStatus.UpdateFinished)
                    {
                        message = await GetConfiguration();
                    }
                    else if (DongleOperationalStatus == Bluetooth.Enums.DongleOperationalStatus.UpdateFinished)
                    {
                        if (await IsDongleStatusResetToNormal())
                        {
                            //try one more time to be sure
                            if (await IsDongleStatusResetToNormal())
                            {
                                message = Globalizer.GlobalizedApplication.Instance.GetResource("error_somethingWentWentWrong").ToString();
                            }
                        }
                        else
                        {
                            message = Globalizer.GlobalizedApplication.Instance.GetResource("error_somethingWentWentWrong").ToString();
                        }
                    }

                    if (!string.IsNullOrEmpty(message))
                    {
                        ArticleAndSerialErrorText = message;
                    }
                    else
                    {
                        configurationService.ChangeLinkedDevices(sessionData.SelectedLinkedDevice, SelectedConfiguration, sessionData.Station.Id);
                        selectedConfiguration.Status = Bluetooth.Enums.DongleOperationalStatus.Normal;
                    }
                }
                else
                {
                    ArticleAndSerialErrorText = Globalizer.GlobalizedApplication.Instance.GetResource("error_shouldBeConnected").ToString();
                }
            });

            StartUpdatingCommand = new RelayCommand(async () =>
            {
                if (!IsConnected)
                {
                    ArticleAndSerialErrorText = Globalizer.GlobalizedApplication.Instance.GetResource("error_shouldBeConnected").ToString();
                    return;
                }
                ContinueEnabled = false;
                await UpdateFirmware();
            });

            FillPassKeyCommand = new RelayCommand(() =>
            {
                FillPassKey();
            });
            CancelFillPassKeyCommand = new RelayCommand(() =>
            {
                CancelFillPassKey();
            });

            PairToSelectedDeviceCommand = new RelayCommand(async () =>
            {
                if (SelectedBluetoothConnection == null || string.IsNullOrEmpty(SelectedBluetoothConnection.MacAddress))
                {
                    ContinueEnabled = false;
                    return;
                }

                await PairToDevice();
            });

            DisconnectCommand = new RelayCommand(async () =>
            {
                try
                {
                    await bluetoothService.Dispose();
                }
                catch { }

                SelectedBluetoothConnection = null;
                IsConnected = false;

                if (!IsFabricationEngineer)
                {
                    if (!bluetoothService.IsScanning)
                        bluetoothService.StartScanning();
                }
                else
                {
                    WatchDeviceList();
                }
            });

            FillArticleNumberCommand = new RelayCommand(() =>
            {
                FillArticleNumber();
            });

            ShowForceUpdateCommand = new RelayCommand(() =>
            {
                ShowForceUpdate();
            });
            CancelShowForceUpdateCommand = new RelayCommand(() =>
            {
                CancelShowForceUpdate();
            });

            ForceBluetoothFirmwareUpdateCommand = new RelayCommand(async () =>
            {
                ForceFirmwareUpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_updating_force").ToString();
                IsUpdating = true;
                IsShowingForceUpdate = false;

                await bluetoothService.BluetoothFirmwareService.ForceAtBootExecution();
            });

            ForceEscFirmwareUpdateCommand = new RelayCommand(async () =>
            {
                EscService escService = bluetoothService.EscFirmwareService;
                EscFirmwareInfo escFirmwareInfo = new EscFirmwareInfo(EscFirmwareStream, 0, (uint)EscFirmwareStream.Length, EscFirmwareVersion);
                ForceFirmwareUpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_updating_force").ToString();
                IsUpdating = true;
                IsShowingForceUpdate = false;

                EscUpdateResult result = await escService.UpdateFirmware(escFirmwareInfo);
                if (result == EscUpdateResult.Success)
                {
                    IsShowingPassKeyInput = false;
                    IsShowingArticleInput = true;

                    IsUpdating = false;
                }
            });

            UpdateButtonText = Globalizer.GlobalizedApplication.Instance.GetResource("label_updateFirmware").ToString();

            if (IsFabricationEngineer)
            {
                ScanText = Globalizer.GlobalizedApplication.Instance.GetResource("action_scanSeries").ToString();
                ConnectText = Globalizer.GlobalizedApplication.Instance.GetResource("action_connectSeries").ToString();
            }
            else
            {
                ScanText = Globalizer.GlobalizedApplication.Instance.GetResource("action_scan").ToString();
                ConnectText = Globalizer.GlobalizedApplication.Instance.GetResource("action_connect").ToString();
                bluetoothService.StartScanning();
            }

            deviceListWatcher = new Thread(() => { WatchDeviceList(); });
            deviceListWatcher.Start();
        }
        #endregion Constructor

        #region Properties

        public bool KillDeviceListWatcher { get; set; } = false;
        public ObservableCollection<BluetoothDevice> BluetoothDevices { get; set; } = new ObservableCollection<BluetoothDevice>();

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value; RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public bool ContinueEnabled
        {
            get { return continueEnabled; }
            set { continueEnabled = value; RaisePropertyChanged(nameof(ContinueEnabled)); }
        }

        public string ArticleAndSerialText
        {
            get { return articleAndSerialText; }
            set { articleAndSerialText = value; RaisePropertyChanged(nameof(ArticleAndSerialText)); }
        }

        public string ArticleAndSerialErrorText
        {
            get { return articleAndSerialErrorText; }
            set { articleAndSerialErrorText = value; RaisePropertyChanged(nameof(ArticleAndSerialErrorText)); }
        }

        public string ArticleAndSerialRemarkText
        {
            get { return articleAndSerialRemarkText; }
            set { articleAndSerialRemarkText = value; RaisePropertyChanged(nameof(ArticleAndSerialRemarkText)); }
        }

        public bool IsScanning
        {
            get { return bluetoothService.IsScanning; }
        }
        readonly string ErrorMessageDoesNotMeetRequirement;
        private object syncLock = new object();

        public BluetoothDevice SelectedBluetoothConnection
        {
            get { return selectedBluetoothConnection; }
            set { selectedBluetoothConnection = value; RaisePropertyChanged(nameof(SelectedBluetoothConnection)); }
        }
        private bool isBusy = false;
        private bool continueEnabled = false;

        private string articleAndSerialText;
        private string articleAndSerialErrorText = string.Empty;
        private string articleAndSerialRemarkText = string.Empty;
        private BluetoothDevice selectedBluetoothConnection = null;
        private ConfigurationObservable selectedConfiguration;
        private bool isShowingPassKeyInput;
        private bool isShowingArticleInput;
        private bool isShowingForceUpdate;
        private bool isConnected;
        private bool hasUpdate;
        private bool isUpdating;
        private int progress;
        private int progressMax;
        private bool showProgressBar;
        private string updateMessage;
        private string configurationMessage;
        private string passKeyOrMacAddress;
        private string passKeyMessage;
        private string scanText;
        private string connectText;
        private string updateButtonText;
        private bool enableUpdateButton;

        public ConfigurationObservable SelectedConfiguration
        {
            get { return selectedConfiguration; }
            set { selectedConfiguration = value; RaisePropertyChanged(nameof(SelectedConfiguration)); }
        }

        public bool IsShowingPassKeyInput
        {
            get { return isShowingPassKeyInput; }
            set { isShowingPassKeyInput = value; RaisePropertyChanged(nameof(IsShowingPassKeyInput)); }
        }

        public bool IsShowingArticleInput
        {
            get { return isShowingArticleInput; }
            set { isShowingArticleInput = value; RaisePropertyChanged(nameof(IsShowingArticleInput)); }
        }
        public bool IsShowingForceUpdate
        {
            get { return isShowingForceUpdate; }
            set { isShowingForceUpdate = value; RaisePropertyChanged(nameof(IsShowingForceUpdate)); }
        }
        public bool IsConnected
        {
            get { return isConnected; }
            set { isConnected = value; RaisePropertyChanged(nameof(IsConnected)); RaisePropertyChanged(nameof(IsDisconnected)); }
        }
        public bool IsErasable
        {
            get { return isErasable; }
            set { isErasable = value; RaisePropertyChanged(nameof(IsErasable)); }
        }

        public string IsDebug
        {
            get
            {
#if DEBUG
                return "Debug";
#else
                return "Production";
#endif
            }
        }

        public bool IsDisconnected
        {
            get { return !IsConnected; }
        }
        public bool HasUpdate
        {
            get { return hasUpdate; }
            set { hasUpdate = value; RaisePropertyChanged(nameof(HasUpdate)); }
        }
        public bool IsUpdating
        {
            get { return isUpdating; }
            set { isUpdating = value; RaisePropertyChanged(nameof(IsUpdating)); }
        }
        public string UpdatePanelBackgroundColor
        {
            get { return updatePanelBackgroundColor; }
            set { updatePanelBackgroundColor = value; RaisePropertyChanged(nameof(UpdatePanelBackgroundColor)); }
        }
        public int Progress
        {
            get { return progress; }
            set { progress = value; RaisePropertyChanged(nameof(Progress)); }
        }
        public int ProgressMax
        {
            get { return progressMax; }
            set { progressMax = value; RaisePropertyChanged(nameof(ProgressMax)); }
        }
        public bool ShowProgressBar
        {
            get { return showProgressBar; }
            set { showProgressBar = value; RaisePropertyChanged(nameof(ShowProgressBar)); }
        }
        public string UpdateMessage
        {
            get { return updateMessage; }
            set { updateMessage = value; RaisePropertyChanged(nameof(UpdateMessage)); }
        }
        public string ConfigurationMessage
        {
            get { return configurationMessage; }
            set { configurationMessage = value; RaisePropertyChanged(nameof(ConfigurationMessage)); }
        }
        public string PassKeyOrMacAddress
        {
            get { return passKeyOrMacAddress; }
            set { passKeyOrMacAddress = value; RaisePropertyChanged(nameof(PassKeyOrMacAddress)); }
        }
        public string PassKeyMessage
        {
            get { return passKeyMessage; }
            set { passKeyMessage = value; RaisePropertyChanged(nameof(PassKeyMessage)); }
        }
        public bool IsFabricationEngineer
        {
            get { return sessionData.User.Role == UserType.fabricationengineer.ToString(); }
        }
        public string ScanText
        {
            get { return scanText; }
            set { scanText = value; RaisePropertyChanged(nameof(ScanText)); }
        }
        public string ConnectText
        {
            get { return connectText; }
            set { connectText = value; RaisePropertyChanged(nameof(ConnectText)); }
        }
        public string UpdateButtonText
        {
            get { return updateButtonText; }
            set { updateButtonText = value; RaisePropertyChanged(nameof(UpdateButtonText)); }
        }
        public bool EnableUpdateButton
        {
            get { return enableUpdateButton; }
            set { enableUpdateButton = value; RaisePropertyChanged(nameof(EnableUpdateButton)); }
        }
        public DongleOperationalStatus DongleOperationalStatus;
        public SystemObservable SystemObservable
        {
            get { return systemObservable; }
            set { systemObservable = value; RaisePropertyChanged(nameof(SystemObservable)); }
        }

        private bool isTimedOut;

        private SystemObservable systemObservable = new SystemObservable();

        private Stream EscFirmwareStream;
        string EscFirmwareVersion = string.Empty;

        private string forceUpdateFirmwareVersion;
        private string forceFirmwareUpdateMessage;
        #endregion Properties

        #region CommandOverrider

        private RelayCommand articleAndSerial_EnterKeyDown;

        private RelayCommand close_Click;

        private RelayCommand proceed_Click;

        private bool isErasable = true;

        private string updatePanelBackgroundColor = "#FF313A46";

        //ART - SERIAL

        public async void PerformArticleAndSerial_EnterKeyDown()
        {
            if (IsBusy) return;

            if (sessionData.CurrentHartAction == HartActionConstants.GetConfiguration)
            {
                ContinueEnabled = false;
                bool connected = await bluetoothService.ConnectToDeviceWithPasskey(PassKeyOrMacAddress, sessionData.CurrentHartAction);
                if (IsFabricationEngineer)
                {
                    if (!connected)
                    {
                        ConfigurationMessage = Globalizer.GlobalizedApplication.Instance.GetResource("error_connectionToLinkingToolFailed").ToString();
                        ContinueEnabled = true;
                        return;
                    }

                    connected = Task.Run(() => { return bluetoothService.AuthorizeDevice(); }).Result;
                    if (!connected)
                    {
                        ConfigurationMessage = Globalizer.GlobalizedApplication.Instance.GetResource("error_authorisationFailed").ToString();
                        ContinueEnabled = true;
                        return;
                    }
                }
            }
        }
        #endregion CommandOverrider

        #region EventHandler

        private void ArticleAndSerial_TextChanged()
        {
            bool articleAndSerialCorrectLength = false;
            if (SelectedConfiguration != null &&
                SelectedConfiguration.Article.Length == 9 &&
                SelectedConfiguration.Serial.Length == 10 &&
                SelectedConfiguration.Serial.EndsWith("L"))
            {
                articleAndSerialCorrectLength = true;
            }

            ContinueEnabled = articleAndSerialCorrectLength;
            if (!articleAndSerialCorrectLength)
            {
                IsShowingPassKeyInput = false;
                IsShowingArticleInput = true;
            }
        }

        private void BluetoothService_OnFirmwareStartUpdate(object sender, EventArgs e)
        {
            UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("text_waiting").ToString();
            IsUpdating = true;
        }

        private void BluetoothService_OnFirmwareProgressUpdate(object sender, EventArgs e)
        {
            var args = (BluetoothFirmwareProgressEventArgs)e;
            UpdateMessage = string.Format("{0}/{1}", args.Progress, args.Total);
        }

        private async void BluetoothService_OnFirmwareFinishUpdate(object sender, EventArgs e)
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                IsBusy = false;
                IsUpdating = false;

                if (SelectedConfiguration.Type.ToLower().Contains(DeviceNameConstants.STATION))
                {
                    DongleViewModel.IsVisible = false;
                }
                else if (SelectedConfiguration.Type.ToLower().Contains(DeviceNameConstants.LINK))
                {
                    DongleViewModel.IsVisible = true;
                    DongleViewModel.EditTileClick.Execute(null);
                }
            }, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }
        private void BluetoothService_OnFirmwareEraseUpdate(object sender, EventArgs e)
        {
            UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_preparingUpdate").ToString();
            IsUpdating = true;
        }
        private void BluetoothFirmwareService_OnReset(object sender, EventArgs e)
        {
            UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_updating").ToString();
        }

        private async void BluetoothService_OnFirmwareUpdateError(object sender, EventArgs e)
        {
            ConfigurationMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_updating_exception").ToString();
            IsBusy = false;

            await Task.Delay(3000);
            WatchDeviceList();
        }

        private async void EscService_OnFirmwareStartUpdate(object sender, EventArgs e)
        {
            ConfigurationMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_updating_esc").ToString();
            IsUpdating = true;

            System.Windows.Application.Current.MainWindow.WindowState = WindowState.Minimized;
            System.Windows.Application.Current.MainWindow.Cursor = null;

            await Task.Delay(2000);
            System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
            System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.AppStarting;

            if (IsFabricationEngineer)
            {
                IsErasable = true;
            }
            else
            {
                IsErasable = SelectedConfiguration != null && SelectedConfiguration.Status == DongleOperationalStatus.Normal;
                System.Windows.Application.Current.MainWindow.Cursor = null;
            }
        }
        private void EscService_OnFirmwareProgressUpdate(object sender, EventArgs e)
        {
            var args = (EscFirmwareProgressEventArgs)e;
            UpdateMessage = string.Format("{0}/{1}", args.Progress, args.Total);
        }

        private async void EscService_OnFirmwareFinishUpdate()
        {
            if (IsFabricationEngineer)
            {
                // the dongle reset with the new station. Reset the esc connection to the dongle and politely ask it to reboot
                UpdateMessage = "Rebooting dongle...";
                bool connected = await bluetoothService.ConnectToDeviceWithPasskey(PassKeyOrMacAddress, sessionData.CurrentHartAction);
                if (connected)
                {
                    Credentials credentials = bluetoothService.AuthorizeDeviceWithPreviousCredentials(credentialsAfterUpdate);
                    if (credentials != null)
                    {
                        IsErasable = true;
                        credentialsBeforeUpdate = credentialsAfterUpdate;
                        credentialsAfterUpdate = credentials;

                        await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
                        {
                            var result = await apiService.InsertConfigurationAsync(SelectedConfiguration, DongleOperationalStatus.Updating);
                            SelectedConfiguration.Status = result;
                            if (result == DongleOperationalStatus.UpdateFinished)
                            {
                                configurationService.UpdateStatus(sessionData.SelectedLinkedDevice, selectedConfiguration);
                            }
                        });
                    }
                }
            }

            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_Rebooting").ToString();
            });

            await bluetoothService.EscFirmwareService.ForceAtBootExecution();

            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                IsUpdating = false;
            });

            await Task.Delay(7000);

            if (IsFabricationEngineer)
                await bluetoothService.Dispose();
        }
        private async void EscFirmwareService_OnReset(object sender, EventArgs e)
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_reset_bleDevice").ToString();
                await Task.Delay(5000);
            });

            await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_reconnect_bleDevice").ToString();
                bool connected = await bluetoothService.ConnectToDeviceWithPasskey(PassKeyOrMacAddress, sessionData.CurrentHartAction);
                if (connected)
                {
                    Credentials credentials = bluetoothService.AuthorizeDeviceWithPreviousCredentials(credentialsAfterUpdate);
                    if (credentials != null)
                    {
                        credentialsBeforeUpdate = credentialsAfterUpdate;
                        credentialsAfterUpdate = credentials;
                        UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_updating_bleFirmware").ToString();
                        ShowProgressBar = true;

                        BluetoothService service = bluetoothService;
                        bool success = await service.BluetoothFirmwareService.ForceAtBootExecution();
                        if (!success)
                        {
                            selectedConfiguration.Status = DongleOperationalStatus.UpdateFailed;
                        }
                        else
                        {
                            selectedConfiguration.Status = DongleOperationalStatus.UpdateFinished;
                        }

                        configurationService.UpdateStatus(sessionData.SelectedLinkedDevice, selectedConfiguration);

                        if (IsFabricationEngineer)
                        {
                            ShowProgressBar = false;
                            await service.Dispose();
                            if (!success) return;

                            UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_Rebooting").ToString();
                            await Task.Delay(7000);

                            WatchDeviceList();
                        }

                        if (!IsFabricationEngineer)
                            if (bluetoothService.SetStationMaster(sessionData.Station.MacAddress))
                            {
                                await bluetoothService.BluetoothFirmwareService.ForceAtBootExecution();
                            }
                    }
                    else
                    {
                        UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configurarion_failed_reconnect_bleDevice").ToString();
                        await Task.Delay(5000);
                    }

                }
                else
                {
                    UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configurarion_failed_reconnect_bleDevice").ToString();
                    await Task.Delay(5000);
                }
            });
        }
        //RESET AFTER UPDATE

        private async void Dongle_OnOperationalStatusChange(object sender, EventArgs e)
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                var systemObservable = sender as SystemObservable;
                if (systemObservable == null)
                {
                    UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_updating_outfromHDQ").ToString();
                    await Task.Delay(2000);
                    return;
                }

                if (systemObservable.DongleOperationalStatus == Bluetooth.Enums.DongleOperationalStatus.Unknown)
                {
                    UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_updating_outfromHDQ").ToString();
                    await Task.Delay(2000);
                    return;
                }

                UpdateMessage = systemObservable.DongleOperationalStatus.ToString();

                if (IsFabricationEngineer)
                {
                    switch (systemObservable.DongleOperationalStatus)
                    {
                        case Bluetooth.Enums.DongleOperationalStatus.Normal:
                            break;
                        default:
                            if (!IsShowingForceUpdate)
                            {
                                var result = await apiService.InsertConfigurationAsync(SelectedConfiguration, systemObservable.DongleOperationalStatus);
                                SelectedConfiguration.Status = result;
                                configurationService.UpdateStatus(sessionData.SelectedLinkedDevice, selectedConfiguration);
                            }
                            break;
                    }
                    UpdateDevicePage(SelectedConfiguration);
                }
                else
                {
                    switch (systemObservable.DongleOperationalStatus)
                    {
                        case Bluetooth.Enums.DongleOperationalStatus.Normal:
                            configurationService.UpdateDevicePage(SelectedConfiguration);
                            break;
                        case Bluetooth.Enums.DongleOperationalStatus.UpdateFinished:
                            if (selectedConfiguration.Type == DeviceNameConstants.STATION)
                            {
                                if (bluetoothService.SetStationMaster(sessionData.Station.MacAddress))
                                {
                                    await bluetoothService.BluetoothFirmwareService.ForceAtBootExecution();
                                }
                            }
                            else if (selectedConfiguration.Type == DeviceNameConstants.LINK)
                            {
                                if (bluetoothService.SetDeviceMaster(sessionData.Station.MacAddress))
                                {
                                    await bluetoothService.BluetoothFirmwareService.ForceAtBootExecution();
                                }
                            }
                            break;
                        default:
                            UpdateDevicePage(SelectedConfiguration);
                            break;
                    }

                }
            });
        }
        private void EscService_OnFirmwareEraseUpdate(object sender, EventArgs e)
        {
            UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_preparingESC").ToString();
        }
        private async void EscService_OnFirmwareUpdateError(object sender, EventArgs e)
        {
            ConfigurationMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_updating_exception").ToString();
            IsBusy = false;

            await Task.Delay(3000);
            WatchDeviceList();
        }
        #endregion EventHandler

        private async void StartUpdateNewTool(StartConfigurationUpdateMessage message)
        {
            if (!IsConnected)
                return;
            ContinueEnabled = false;
            await UpdateFirmware(Constants.CONFIGURATION_VERSION);
        }

        private async void BluetoothService_OnRead(object sender, EventArgs e)
        {
            var linkingToolConfigurationEventArgs = (LinkingToolConfiguration)e;
            if (linkingToolConfigurationEventArgs.ResultType == ResultType.Empty)
            {
                ConfigurationMessage =
                    Globalizer.GlobalizedApplication.Instance.GetResource("error_canNotLocateDevice").ToString();
                await Task.Delay(2000);
                return;
            }

            if (linkingToolConfigurationEventArgs.ResultType != ResultType.Success)
            {
                ConfigurationMessage = Globalizer.GlobalizedApplication.Instance.GetResource("error_theresAProblemWithTheDevice").ToString();
                await Task.Delay(2000);
                return;
            }

            if (IsFabricationEngineer)
            {
                // update dongle
                SelectedConfiguration.Article = linkingToolConfigurationEventArgs.Configuration.Article;
                SelectedConfiguration.Serial = linkingToolConfigurationEventArgs.Configuration.Serial;
                SelectedConfiguration.FirmwareVersion = linkingToolConfigurationEventArgs.Configuration.FirmwareVersion;
                SelectedConfiguration.FirmwareVersionConfiguration = linkingToolConfigurationEventArgs.Configuration.FirmwareVersionConfiguration;
                SelectedConfiguration.Status = DongleOperationalStatus.Updating;

                IsBusy = false;
                IsShowingPassKeyInput = false;
                IsShowingArticleInput = true;

                IsConnected = true;
                IsErasable = true;

                if (sessionData.BluetoothDevices == null) return;
                var device = sessionData.BluetoothDevices.FirstOrDefault(x => x.Name == bluetoothService.CurrentDeviceName);
                if (device == null) return;

                SelectedBluetoothConnection = device;
                return;
            }

            if (!bluetoothService.Authorised)
                return;

            if (System.String.IsNullOrEmpty(linkingToolConfigurationEventArgs.Configuration.Article))
                return;

            if (System.String.IsNullOrEmpty(linkingToolConfigurationEventArgs.Configuration.Serial))
                return;

            if (System.String.IsNullOrEmpty(linkingToolConfigurationEventArgs.Configuration.FirmwareVersion))
                return;

            if (System.String.IsNullOrEmpty(linkingToolConfigurationEventArgs.Configuration.FirmwareVersionConfiguration))
                return;

            SelectedConfiguration.Article = linkingToolConfigurationEventArgs.Configuration.Article;
            SelectedConfiguration.Serial = linkingToolConfigurationEventArgs.Configuration.Serial;
            SelectedConfiguration.FirmwareVersion = linkingToolConfigurationEventArgs.Configuration.FirmwareVersion;
            SelectedConfiguration.FirmwareVersionConfiguration = linkingToolConfigurationEventArgs.Configuration.FirmwareVersionConfiguration;
            SelectedConfiguration.Status = DongleOperationalStatus.Normal;

            configurationService.RefreshArticleNumber(sessionData.SelectedLinkedDevice, SelectedConfiguration);
            sessionData.SelectedLinkedDevice.MacAddress = null;

            IsBusy = false;

            IsShowingPassKeyInput = false;
            IsShowingArticleInput = true;

            IsConnected = true;
            IsErasable = true;

            if (sessionData.BluetoothDevices == null) return;
            BluetoothDevice bluetoothDevice = sessionData.BluetoothDevices.FirstOrDefault(x => x.Name == bluetoothService.CurrentDeviceName);
            if (bluetoothDevice == null) return;

            SelectedBluetoothConnection = bluetoothDevice;
        }

        private async void BluetoothAuthManager_OnRead(object sender, EventArgs e)
        {
            var authenticationEventArgs = (AuthenticationEventArgs)e;
            if (authenticationEventArgs.ResultType != ResultType.Success)
            {
                ConfigurationMessage = Globalizer.GlobalizedApplication.Instance.GetResource("error_theresAProblemWithTheDevice").ToString();
                await Task.Delay(2000);
                return;
            }

            switch (sessionData.CurrentHartAction)
            {
                case HartActionConstants.GetConfiguration:
                    return;
                case HartActionConstants.ErasMemory:
                    ConfigurationMessage = Globalizer.GlobalizedApplication.Instance.GetResource("error_theresAProblemWithTheDevice").ToString();
                    break;
            }
        }

        private async void BluetoothService_OnEscBoot(object sender, EventArgs e)
        {
            var args = (Bluetooth.Model.EscFirmwareEventArgs)e;

            if (bluetoothService.ExecutionMode== Bluetooth.Enums.ExecutionMode.BootMode)
            {
                await bluetoothService.EscFirmwareService.ForceAtBootExecution();
                await Task.Delay(10000);
            }
            else
            {
                await Task.Delay(20000);
            }

            EscFirmwareStream = Core.FirmwareRelease.Helpers.DatabaseHelper.DownloadFirmwareFile(args.StationConfiguration, args.ArticleNumber, out string versionNumber);

            EscFirmwareVersion = versionNumber;

            if (sessionData.IsNewBuild)
            {
                versionNumber = Constants.ESC_VERSION[1];
            }

            //IF SERIALNUMBER ENDS WITH L ( STANDARD STATION ) AND ( BUILDDATE IS EQUAL TO OR GREATER THEN 06/26/2024)
            bool isSerialNumberEndingWithL = false;
            if (args.SerialNumber.EndsWith(Constants.SERIAL_ENDS_WITH_L))
            {
                isSerialNumberEndingWithL = true;

                if (DateTime.TryParse(args.BuildDate, out DateTime convertedBuildDate))
                {
                    if (convertedBuildDate >= Constants.NEW_3PIN_COMPATIBILTY)
                    {
                        versionNumber = Constants.ESC_VERSION[1];
                    }
                }
            }

            string message = Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareBuilddateFirmware").ToString();
            message = message.Replace("XXXXXXX", "\r\n" + args.BuildDate + "\r\n\r\n");

            string versionNotSupportedMessage = Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareVersionNotSupported").ToString();
            versionNotSupportedMessage = versionNotSupportedMessage.Replace("XXXXXXX", "\r\n" + versionNumber + "\r\n\r\n");

            if (EscFirmwareStream == null)
            {
                ConfigurationMessage = $"{message}\r\n{Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareUpdateAborted")}";
                return;
            }

            if (string.IsNullOrEmpty(versionNumber))
            {
                ConfigurationMessage = $"{message}\r\n{Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareUpdateAborted")}";
                return;
            }

            if (!Constants.ESC_VERSION.Contains(versionNumber))
            {
                ConfigurationMessage = $"{versionNotSupportedMessage}\r\n{Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareUpdateAborted")}";
                return;
            }

            if (isSerialNumberEndingWithL)
            {
                if (DateTime.TryParse(args.FirmwareReleaseDate, out DateTime convertedReleaseDate) || args.FirmwareReleaseDate == Constants.CONFIGURATION_NA)
                {
                    if (convertedReleaseDate < Constants.MINIMUM_ESC_RELEASE_DATE)
                    {
                        if (sessionData.TraceId.Contains(TraceProvider.BRAZIL))
                        {
                            if (convertedReleaseDate < Constants.MINIMUM_ESC_RELEASE_DATE_BRAZIL)
                            {
                                ConfigurationMessage = $"{Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareLocalised")}\r\n{Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareUpdateAborted")}";
                                return;
                            }
                        }
                        else
                        {
                            ConfigurationMessage = $"{Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareLocalised")}\r\n{Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareUpdateAborted")}";
                            return;
                        }
                    }
                }
                else
                {
                    ConfigurationMessage = $"{Globalizer.GlobalizedApplication.Instance.GetResource("error_releaseDateFirmwareEsc")}\r\n{Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareUpdateAborted")}";
                    return;
                }
            }
            else
            {
                //DO NOT COMPARE RELEASEDATE - If user skips the configuration and updating the esc to 1.0.2/1.0.3 disable releasedate validation
                if (DateTime.TryParse(args.FirmwareReleaseDate, out DateTime convertedReleaseDate) || args.FirmwareReleaseDate == Constants.CONFIGURATION_NA)
                {
                    if (convertedReleaseDate < Constants.MINIMUM_ESC_RELEASE_DATE)
                    {
                        if (sessionData.TraceId.Contains(TraceProvider.BRAZIL))
                        {
                            if (convertedReleaseDate < Constants.MINIMUM_ESC_RELEASE_DATE_BRAZIL)
                            {
                                ConfigurationMessage = $"{Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareLocalised")}\r\n{Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareUpdateAborted")}";
                                return;
                            }
                        }
                        else
                        {
                            ConfigurationMessage = $"{Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareLocalised")}\r\n{Globalizer.GlobalizedApplication.Instance.GetResource("error_escFirmwareUpdateAborted")}";
                            return;
                        }
                    }
                }
            }

            EscUpdateResult result = EscUpdateResult.Success;

            if (IsFabricationEngineer)
            {
                Console.WriteLine("UPDATING.....");
                result = await bluetoothService.EscFirmwareService.UpdateFirmware(new EscFirmwareInfo(EscFirmwareStream, 0, (uint)EscFirmwareStream.Length, versionNumber));
            }
            else
            {
                ContinueEnabled = true;
                var window = Application.Current.MainWindow as TelerikWindow;
                window.Cursor = System.Windows.Input.Cursors.Arrow;
            }

            if (result == EscUpdateResult.Success)
            {
                IsShowingPassKeyInput = false;
                IsShowingArticleInput = true;
                IsBusy = false;
            }
        }

        private void BluetoothService_OnBluetoothFirmwareRead(object sender, EventArgs e)
        {
            FirmwareEventArgs firmwareEventArgs = (FirmwareEventArgs)e;

            SystemObservable.DongleSerialNumber = firmwareEventArgs.SerialNumber;
            SystemObservable.DongleFirmwareVersion = firmwareEventArgs.FirmwareVersion;
        }

        private async Task<bool> IsDongleStatusResetToNormal()
        {
            UpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_erasingmemory").ToString();

            //RESET DONGLE
            bool isDongleReset = await Task.Run(() => { return bluetoothService.EraseMemory(); });
            if (!isDongleReset)
            {
                UpdateMessage = $"{Globalizer.GlobalizedApplication.Instance.GetResource("error_couldNotEraseMemory").ToString()}";
                return false;
            }
            else
            {
                UpdateMessage = string.Empty;
            }

            return true;
        }

        private void BluetoothService_Disconnected(object sender, EventArgs e)
        {
        }

        private void WatchDeviceList()
        {
            while (!KillDeviceListWatcher)
            {
                lock (syncLock)
                {
                    List<BluetoothDevice> devices = BluetoothDevices.Where(x => x.LastObserved < DateTime.Now.AddSeconds(-30)).ToList();
                    foreach (BluetoothDevice device in devices)
                    {
                        if (bluetoothService.IsConnectedDevice(device.Name))
                            continue;
                        Application.Current.Dispatcher.Invoke(() => { BluetoothDevices.Remove(device); });
                    }
                }
                Thread.Sleep(TimeSpan.FromSeconds(2));
            }
        }
    }
}
