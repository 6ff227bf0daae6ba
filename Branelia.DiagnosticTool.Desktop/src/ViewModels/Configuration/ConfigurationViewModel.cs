using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Bluetooth;
using Branelia.DiagnosticTool.Bluetooth.BluetoothFirmware.Model;
using Branelia.DiagnosticTool.Bluetooth.EscFirmware.Model;
using Branelia.DiagnosticTool.Bluetooth.Enums;
using Branelia.DiagnosticTool.Bluetooth.Model;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.DataAccess.Models;
using Branelia.DiagnosticTool.Desktop.Messages;
using Branelia.DiagnosticTool.Desktop.Services;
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
            bluetoothService.OnRead += BluetoothService_ConfigurationKeyAndParameterOperations;
            bluetoothService.OnAuthRead += BluetoothService_NotifyMessage;
            bluetoothService.OnEscBoot += SendDongleStatusRequestMessage;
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
            bluetoothService.EscFirmwareService.OnFinishUpdate += EscService_OnFirmwareFinishUpdateAsync;

            SystemObservable.PropertyChanged += SystemObservable_PropertyChanged;

            MessengerInstance.Register<StartConfigurationUpdateMessage>(this, HandleStartUpdatingConfig);

            ErrorMessageDoesNotMeetRequirement = Globalizer.GlobalizedApplication.Instance.GetResource("error_doesNotMeetRequirement").ToString();
            GetConfigurationCommand = new RelayCommand(async () =>
            {
                bool serialNumberCorrect = true;
                if (IsFabricationEngineer)
                {
                    GetValidateSerialNumberManagementResult result = await apiService.GetValidateSerialNumberManagementResultAsync(selectedConfiguration.ArticleNumber, selectedConfiguration.Serial);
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

                IsBusy = true;
                await LoadConfigurations();
            });

            EraseDeviceCommand = new RelayCommand(async () =>
            {
                if (IsConnected)
                {
                    if (!await IsDongleStatusResetToNormal())
                    {
                        ArticleAndSerialErrorText = Globalizer.GlobalizedApplication.Instance.GetResource("error_somethingWentWentWrong").ToString();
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
                await ConfigureTool();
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

                await LoadInformation();
            });

            DisconnectCommand = new RelayCommand(async () =>
            {
                try
                {
                    await bluetoothService.Disconnect();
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

                await UpdateNeedBluetoothFirmware();
            });

            ForceEscFirmwareUpdateCommand = new RelayCommand(async () =>
            {
                ForceFirmwareUpdateMessage = Globalizer.GlobalizedApplication.Instance.GetResource("configuration_updating_force").ToString();
                IsUpdating = true;
                IsShowingForceUpdate = false;

                await UpdateNeedEscFirmware();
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
        #endregion CommandOverrider

        #region EventHandler

        private void ArticleAndSerial_TextChanged()
        {
            bool articleAndSerialCorrectLength = false;
            if (SelectedConfiguration != null &&
                SelectedConfiguration.ArticleNumber.Length == 9 &&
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
            // A dongle that does not confirm the reset in time (or cannot be reached) throws; that
            // is a failed erase too.
            bool isDongleReset;
            try
            {
                isDongleReset = await Task.Run(() => { return bluetoothService.SendDefaultConfigurationInitMessage(); });
            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error(ex, "Erasing the dongle memory failed");
                isDongleReset = false;
            }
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
            // The loop runs on the watcher thread the constructor starts. A call from elsewhere (the
            // UI thread after a disconnect or a failed update) finds it watching and returns instead
            // of blocking its caller for good.
            if (deviceListWatcher != null && deviceListWatcher.IsAlive && Thread.CurrentThread != deviceListWatcher)
                return;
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
