/*
 * Drives a battery page. It turns battery readings, identity data and firmware information from
 * the rescue tool service into gauge values, texts and images, and it runs a battery firmware
 * flash. Presence messages start or stop subscriptions and blank the display, data messages are
 * dispatched by their payload type, and settings messages re-render the language and unit
 * dependent texts. BatteryData is polled only between the page's loaded and unloaded commands,
 * while logging data is subscribed from battery connect until a disconnect. The fields
 * batteryCharacteristics, batteryData and LatestFirmwareVersion link the steps: an arriving
 * characteristics record starts the firmware check, and the version that check chooses is the one
 * the update command later uploads.
 */
namespace Branelia.DiagnosticTool.Desktop.ViewModels
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Branelia.DiagnosticTool.Api.Interface;
    using Branelia.DiagnosticTool.Bootloader;
    using Branelia.DiagnosticTool.Bootloader.Enums;
    using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
    using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
    using Branelia.DiagnosticTool.Desktop.DataAccess.Models;
    using Branelia.DiagnosticTool.Desktop.Extensions;
    using Branelia.DiagnosticTool.Desktop.Messages;
    using Branelia.DiagnosticTool.Desktop.Services;
    using Branelia.DiagnosticTool.Essentials.Extensions;
    using Branelia.DiagnosticTool.HDQ;
    using Branelia.DiagnosticTool.HDQ.Messages;
    using Branelia.DiagnosticTool.HDQ.ToolCommands;
    using Branelia.DiagnosticTool.HDQ.ToolModels;
    using Serilog;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using WPFSharp.Globalizer;
    using ImageSource = Branelia.DiagnosticTool.Desktop.DataAccess.Models.ImageSource;

    /// <summary>
    /// Gauge, tile and firmware state exposed to bindings. Each setter stores its value and raises
    /// PropertyChanged without comparing it with the old one, so every assignment notifies the
    /// view.
    /// </summary>
    public class BatteryViewModel : ViewModelBase
    {
        /// <summary>
        /// Timing values and display limits. The intervals are handed to
        /// rescueToolService.Subscribe and Task.Delay, and the limits to the calls in
        /// VisualizeBatteryData.
        /// </summary>
        private class Constants
        {
            // Observation shows that 15 minutes is about the time a battery tool is updated
            // so: while using the fusion tool, update logging data after 15 minutes to
            // diagnose the possible battery tool temperature calibration problem
            public const int BatteryLoggingDataRequestInterval = 900000;

            // Wait 10 seconds before requesting the BatteryLoggingData after observing the battery tool
            public const int BatteryLoggingDataRequestIntervalDelay = 10000;

            /// <summary>
            /// Interval passed when the page subscribes to BatteryData on load.
            /// </summary>
            public const int BatteryRequestInterval = 1000;

            /// <summary>
            /// Upper limit for CycleCount. The lower limit reuses PercentageMin, which gives a
            /// range of 0 to 10000.
            /// </summary>
            public const int HardCycleCountLimit = 10000;

            /// <summary>
            /// Also used as the lower limit for cycle count and remaining capacity, not only for
            /// percentages.
            /// </summary>
            public const int PercentageMin = 0;
            public const int PercentageMax = 100;
            /// <summary>
            /// Upper limit for Capacity, which is kept between 0 and 10000.
            /// </summary>
            public const int HardCapacityMax = 10000;
            /// <summary>
            /// Shown in place of the charge, health and temperature texts while no battery values
            /// are known.
            /// </summary>
            public const string EmptyValue = "-";
        }

        /// <summary>
        /// Per-instance token passed to every Subscribe and Unsubscribe and used for the
        /// ToolDataMessage registration. As a result, the tool data handler receives only messages
        /// sent with this token.
        /// </summary>
        private readonly Guid messageToken = Guid.NewGuid();

        private readonly UnitService unitService;
        private readonly RescueToolService rescueToolService;
        private readonly DiagnosticDataService diagnosticDataService;
        private readonly FirmwareService firmwareService;

        /// <summary>
        /// Last identity record from the battery. It is null before the first one arrives and after
        /// SetEmptyValues, and the renderers and firmware checks test for that.
        /// </summary>
        private BatteryCharacteristics batteryCharacteristics;

        /// <summary>
        /// Starts as an empty object so the temperature conversion on a unit-system change can run
        /// before any battery data has arrived.
        /// </summary>
        private BatteryData batteryData = new BatteryData();

        /// <summary>
        /// Set on each battery presence change and cleared by CheckLocalFirmwareVersions, so that
        /// method's lookup runs once per change.
        /// </summary>
        private bool checkLocalFirmwareVersions;

        private string stateOfChargeString = Constants.EmptyValue;
        private string stateOfHealthString = Constants.EmptyValue;
        private string temperatureString = Constants.EmptyValue;
        /// <summary>
        /// Tile whose information panel is open, or null when none is selected. HandleTileSelection
        /// and the language refresh read it.
        /// </summary>
        private BatteryTileType? selectedTileType;
        private int stateOfCharge;
        private bool stateOfChargeIsSelected;
        private int stateOfHealth;
        private bool stateOfHealthIsSelected;
        private double temperature;
        private bool temperatureIsSelected;
        private double cycleCount;
        private bool cycleCountIsSelected;
        /// <summary>
        /// The OK image is the default until VisualizeBatteryData sees a low state of health.
        /// </summary>
        private DrawingImage batteryStatusImage = GlobalizedApplication.Instance.GetResource(ImageSource.OkSource) as DrawingImage;
        private bool batteryStatusIsSelected;
        private bool softwareIsSelected;
        private double capacity;
        private string information;
        private Visibility informationVisibility = Visibility.Collapsed;
        private string batteryInfo;
        private bool hasErrors;
        private string softwareVersion;
        /// <summary>
        /// Version chosen by the firmware check. UpdateFirmwareClicked hands it to
        /// PrepareFirmwareForUpload.
        /// </summary>
        private Firmware LatestFirmwareVersion;
        private string softwareVersionUpdateText;
        private bool firmwareUpdateAvailable;

        private int firmwareUploadProgress;
        private bool showFirmwareUpdateConfirm;
        private bool showFirmwareUpdateProgress;
        private string firmwareUpdateMessage;
        private bool showFirmwareUpdateSuccessful;
        private bool showFirmwareUpdateFailed;
        private string firmwareUpdateFailedMessage;
        /// <summary>
        /// Rewritten whenever StateOfCharge is set; see that setter.
        /// </summary>
        private bool firmwareUpdateAllowed;

        /// <summary>
        /// Keeps the four services for the instance's lifetime. The messenger registrations made
        /// here stay in place until Cleanup.
        /// </summary>
        public BatteryViewModel(UnitService unitService, RescueToolService rescueToolService, DiagnosticDataService diagnosticDataService, FirmwareService firmwareService)
        {
            this.unitService = unitService;
            this.rescueToolService = rescueToolService;
            this.diagnosticDataService = diagnosticDataService;
            this.firmwareService = firmwareService;
            // Presence and settings messages are received without a token, while tool data is
            // received only under messageToken.
            MessengerInstance.Register<ToolPresenceChangedMessage>(this, HandleToolPresenceChanged);
            MessengerInstance.Register<ToolDataMessage>(this, messageToken, HandleToolResponses);
            MessengerInstance.Register<SettingsChangedMessage>(this, HandleSettingsChanged);

            ShowCycleCounterInformationCommand = new RelayCommand(ShowCycleCounterInformation);
            ShowBatteryStatusInformationCommand = new RelayCommand(ShowBatteryStatusInformation);
            ShowSoftwareInformationCommand = new RelayCommand(ShowSoftwareInformation);
            StateOfChargeCommand = new RelayCommand(StateOfChargeClicked);
            StateOfHealthCommand = new RelayCommand(StateOfHealthClicked);
            BatteryTemperatureCommand = new RelayCommand(BatteryTemperatureClicked);
            PageLoadedCommand = new RelayCommand(PageLoaded);
            PageUnloadedCommand = new RelayCommand(PageUnloaded);
            UpdateFirmwareCommand = new RelayCommand(UpdateFirmwareClicked);
            ShowConfirmUpdateCommand = new RelayCommand(UpdateAvailableTileClicked);
            CancelUpdateCommand = new RelayCommand(CancelUpdateClicked);

            // Starts the temperature gauge at its lowest value until the first reading converts a
            // real temperature.
            Temperature = TempMin;
        }

        /// <summary>
        /// 253.15 K is -20 °C. The bound is converted on each read, so it follows the current unit
        /// system.
        /// </summary>
        public int TempMin => unitService.ConvertTemperatureFromKelvinForGauge(253.15);

        /// <summary>
        /// 423.15 K is 150 °C. As with TempMin, the value changes when the unit system changes.
        /// </summary>
        public int TempMax => unitService.ConvertTemperatureFromKelvinForGauge(423.15);

        public int StateOfCharge
        {
            get
            {
                return stateOfCharge;
            }
            set
            {
                stateOfCharge = value;
                // A charge below 20 blocks the firmware update: 19 sets FirmwareUpdateAllowed to
                // false and 20 sets it to true. Every write updates the flag, including the 0
                // written by SetEmptyValues.
                if (value < 20)
                {
                    FirmwareUpdateAllowed = false;
                }
                else
                {
                    FirmwareUpdateAllowed = true;
                }
                RaisePropertyChanged(nameof(StateOfCharge));
            }
        }

        public string StateOfChargeString
        {
            get { return stateOfChargeString; }
            set
            {
                stateOfChargeString = value;
                RaisePropertyChanged(nameof(StateOfChargeString));
            }
        }

        public bool StateOfChargeIsSelected
        {
            get { return stateOfChargeIsSelected; }
            set
            {
                stateOfChargeIsSelected = value;
                RaisePropertyChanged(nameof(StateOfChargeIsSelected));
            }
        }

        public int StateOfHealth
        {
            get
            {
                return stateOfHealth;
            }
            set
            {
                stateOfHealth = value;
                RaisePropertyChanged(nameof(StateOfHealth));
            }
        }

        public string StateOfHealthString
        {
            get { return stateOfHealthString; }
            set
            {
                stateOfHealthString = value;
                RaisePropertyChanged(nameof(StateOfHealthString));
            }
        }

        public bool StateOfHealthIsSelected
        {
            get { return stateOfHealthIsSelected; }
            set
            {
                stateOfHealthIsSelected = value;
                RaisePropertyChanged(nameof(StateOfHealthIsSelected));
            }
        }

        public double Temperature
        {
            get
            {
                return temperature;
            }
            set
            {
                temperature = value;
                RaisePropertyChanged(nameof(Temperature));
            }
        }

        public string TemperatureString
        {
            get { return temperatureString; }
            set
            {
                temperatureString = value;
                RaisePropertyChanged(nameof(TemperatureString));
            }
        }

        public bool TemperatureIsSelected
        {
            get { return temperatureIsSelected; }
            set
            {
                temperatureIsSelected = value;
                RaisePropertyChanged(nameof(TemperatureIsSelected));
            }
        }

        public double CycleCount
        {
            get
            {
                return cycleCount;
            }
            set
            {
                cycleCount = value;
                RaisePropertyChanged(nameof(CycleCount));
            }
        }

        public bool CycleCountIsSelected
        {
            get { return cycleCountIsSelected; }
            set
            {
                cycleCountIsSelected = value;
                RaisePropertyChanged(nameof(CycleCountIsSelected));
            }
        }

        public DrawingImage BatteryStatusImage
        {
            get { return batteryStatusImage; }
            set
            {
                batteryStatusImage = value;
                RaisePropertyChanged(nameof(BatteryStatusImage));
            }
        }

        public bool BatteryStatusIsSelected
        {
            get { return batteryStatusIsSelected; }
            set
            {
                batteryStatusIsSelected = value;
                RaisePropertyChanged(nameof(BatteryStatusIsSelected));
            }
        }

        public bool SoftwareIsSelected
        {
            get { return softwareIsSelected; }
            set
            {
                softwareIsSelected = value;
                RaisePropertyChanged(nameof(SoftwareIsSelected));
            }
        }

        public double Capacity
        {
            get
            {
                return capacity;
            }
            set
            {
                capacity = value;
                RaisePropertyChanged(nameof(Capacity));
            }
        }

        public string Information
        {
            get { return information; }
            set
            {
                information = value;
                RaisePropertyChanged(nameof(Information));
            }
        }

        public string BatteryInfo
        {
            get { return batteryInfo; }
            set
            {
                batteryInfo = value;
                RaisePropertyChanged(nameof(BatteryInfo));
            }
        }

        public Visibility InformationVisibility
        {
            get { return informationVisibility; }
            set
            {
                informationVisibility = value;
                RaisePropertyChanged(nameof(InformationVisibility));
            }
        }

        public string SoftwareVersion
        {
            get { return softwareVersion; }
            set
            {
                softwareVersion = value;
                RaisePropertyChanged(nameof(SoftwareVersion));
            }
        }

        public string SoftwareVersionUpdateText
        {
            get { return softwareVersionUpdateText; }
            set
            {
                softwareVersionUpdateText = value;
                RaisePropertyChanged(nameof(SoftwareVersionUpdateText));
            }
        }

        public bool FirmwareUpdateAvailable
        {
            get { return firmwareUpdateAvailable; }
            set
            {
                firmwareUpdateAvailable = value;
                RaisePropertyChanged(nameof(FirmwareUpdateAvailable));
            }
        }

        public int FirmwareUpdateProgress
        {
            get { return firmwareUploadProgress; }
            set
            {
                firmwareUploadProgress = value;
                RaisePropertyChanged(nameof(FirmwareUpdateProgress));
            }
        }

        public bool ShowFirmwareUpdateConfirm
        {
            get { return showFirmwareUpdateConfirm; }
            set
            {
                showFirmwareUpdateConfirm = value;
                RaisePropertyChanged(nameof(ShowFirmwareUpdateConfirm));
            }
        }

        public bool ShowFirmwareUpdateProgress
        {
            get { return showFirmwareUpdateProgress; }
            set
            {
                showFirmwareUpdateProgress = value;
                RaisePropertyChanged(nameof(ShowFirmwareUpdateProgress));
            }
        }

        public string FirmwareUpdateMessage
        {
            get { return firmwareUpdateMessage; }
            set
            {
                firmwareUpdateMessage = value;
                RaisePropertyChanged(nameof(FirmwareUpdateMessage));
            }
        }

        public bool ShowFirmwareUpdateSuccessful
        {
            get { return showFirmwareUpdateSuccessful; }
            set
            {
                showFirmwareUpdateSuccessful = value;
                RaisePropertyChanged(nameof(ShowFirmwareUpdateSuccessful));
            }
        }

        public bool ShowFirmwareUpdateFailed
        {
            get { return showFirmwareUpdateFailed; }
            set
            {
                showFirmwareUpdateFailed = value;
                RaisePropertyChanged(nameof(ShowFirmwareUpdateFailed));
            }
        }

        public string FirmwareUpdateFailedMessage
        {
            get { return firmwareUpdateFailedMessage; }
            set
            {
                firmwareUpdateFailedMessage = value;
                RaisePropertyChanged(nameof(FirmwareUpdateFailedMessage));
            }
        }

        public bool FirmwareUpdateAllowed
        {
            get { return firmwareUpdateAllowed; }
            set  
            {
                firmwareUpdateAllowed = value;
                RaisePropertyChanged(nameof(FirmwareUpdateAllowed));
            }
        }


        private void HandleSettingsChanged(SettingsChangedMessage message)
        {
            // Categories other than these two are ignored.
            switch (message.Category)
            {
                case SettingsCategory.Language:
                    // A language change re-renders every localized text: the battery info block,
                    // the open information panel and the firmware status message.
                    VisualizeBatteryCharacteristics();
                    VisualizeLanguageDependantBatteryData();
                    TranslateFirmwareMessages();
                    break;
                case SettingsCategory.UnitSystem:
                    // Only the temperature depends on the unit system, and it is reconverted from
                    // the stored batteryData.
                    VisualizeUnitSystemDependantBatteryData();
                    break;
            }
        }

        /// <summary>
        /// Only two senders are handled: the battery, and the HDQ interface, whose loss (also while
        /// the battery is being flashed) ends the battery too. Both stop logging and blank the
        /// displayed values.
        /// </summary>
        private void HandleToolPresenceChanged(ToolPresenceChangedMessage message)
        {
            if (message.ToolName == DeviceNames.Battery)
            {
                checkLocalFirmwareVersions = true;
                if (message.IsPresent)
                {
                    // The characteristics that answer this request reach HandleToolResponses,
                    // which starts the firmware check.
                    rescueToolService.Subscribe<BatteryCharacteristics>(0, messageToken, 1);
                    FirmwareUpdateMessage = GlobalizedApplication.Instance.GetResource("Battery_CheckFirmwareVersion_message").ToString();

                    // Logging data is subscribed from a background task after the delay, so this
                    // handler returns at once. The task is not awaited.
                    _ = Task.Run(async () =>
                    {
                        await Task.Delay(Constants.BatteryLoggingDataRequestIntervalDelay);
                        rescueToolService.Subscribe<BatteryLoggingData>(Constants.BatteryLoggingDataRequestInterval, messageToken, null);
                    });
                }
                else
                {
                    rescueToolService.Unsubscribe<BatteryLoggingData>(messageToken);
                    SetEmptyValues();
                    // Both flags are set after SetEmptyValues, which clears
                    // FirmwareUpdateAvailable and, through StateOfCharge = 0, also
                    // FirmwareUpdateAllowed.
                    FirmwareUpdateAvailable = true;
                    FirmwareUpdateAllowed = true;
                    FirmwareUpdateMessage = GlobalizedApplication.Instance.GetResource("Battery_CheckFirmwareVersion_Connect_message").ToString();
                    // Runs without being awaited. That method clears FirmwareUpdateAvailable
                    // first, and with batteryCharacteristics now null it makes no service call.
                    _ = Task.Run(async () => await CheckFirmwareAvailability(FirmwareType.Battery));
                }
            }
            else if (message.ToolName == DeviceNames.None)
            {
                // Only the disappearance is acted on. A presence message for this name with
                // IsPresent true changes nothing.
                if (!message.IsPresent)
                {
                    rescueToolService.Unsubscribe<BatteryLoggingData>(messageToken);
                    SetEmptyValues();
                }
            }
        }

        /// <summary>
        /// Receives only messages sent under messageToken. Data from other tools and messages with
        /// null Data are ignored.
        /// </summary>
        private void HandleToolResponses(ToolDataMessage message)
        {
            if (message.ToolName == DeviceNames.Battery)
            {
                if (message.Data != null)
                {
                    // Dispatch is by the runtime type's simple name, so only those exact classes
                    // match. Any other payload falls to default and is dropped.
                    switch (message.Data.GetType().Name)
                    {
                        case nameof(BatteryData):
                            // Replaces the stored reading that the unit-system refresh later
                            // converts again.
                            batteryData = message.Data as BatteryData;
                            VisualizeBatteryData();
                            break;
                        case nameof(BatteryCharacteristics):
                            batteryCharacteristics = message.Data as BatteryCharacteristics;
                            // The firmware check starts before the characteristics are rendered
                            // and runs concurrently, on its own copy of batteryCharacteristics.
                            _ = Task.Run(async () => await CheckFirmwareAvailability(FirmwareType.Battery));
                            VisualizeBatteryCharacteristics();
                            break;
                        case nameof(BatteryLoggingData):
                            // Logging records are not shown; they go straight to storage.
                            SaveBatteryData(message);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void SaveBatteryData(ToolDataMessage message)
        {
            // message.Data is cast with as, after the dispatch has already matched its type name.
            var batteryLoggingData = message.Data as BatteryLoggingData;

            diagnosticDataService.Save(batteryLoggingData);
        }

        /// <summary>
        /// Blanks the identity, firmware state and gauges. Because StateOfCharge = 0 goes through
        /// its setter, this also clears FirmwareUpdateAllowed.
        /// </summary>
        private void SetEmptyValues()
        {
            // Clearing this makes TranslateFirmwareMessages choose the connect message and makes
            // the firmware check skip its service call.
            batteryCharacteristics = null;
            SoftwareVersion = string.Empty;
            FirmwareUpdateAvailable = false;

            // Temperature goes back to the gauge minimum, the same start value the constructor
            // sets.
            Temperature = TempMin;
            TemperatureString = Constants.EmptyValue;

            StateOfCharge = 0;
            StateOfChargeString = Constants.EmptyValue;

            StateOfHealth = 0;
            StateOfHealthString = Constants.EmptyValue;

            CycleCount = 0;

            BatteryInfo = string.Empty;

            // The status image returns to OK, the same default as the field.
            BatteryStatusImage = GlobalizedApplication.Instance.GetResource(ImageSource.OkSource) as DrawingImage;
        }

        /// <summary>
        /// Builds the three-line BatteryInfo block from the last characteristics, or clears it when
        /// none are known. It is re-run on a language change because the name and labels come from
        /// resources.
        /// </summary>
        private void VisualizeBatteryCharacteristics()
        {
            if (batteryCharacteristics != null)
            {
                string articleNumber = batteryCharacteristics.ArticleNumber;
                string serialNumber = batteryCharacteristics.SerialNumber;
                SoftwareVersion = string.Format("SW: {0} {1}", GlobalizedApplication.Instance.GetResource("DtString_Programmversion"), batteryCharacteristics.SWVersion);

                double designCapacity;
                object name;
                // This article number gets a fixed display number, a resource name and a capacity
                // of 7000 instead of values read from the record.
                if (articleNumber == "88615000")
                {
                    name = GlobalizedApplication.Instance.GetResource("Fusion_Battery_Name");
                    articleNumber = "20-2900-0000";
                    designCapacity = 7000;
                }
                else
                {
                    // The reported DesignCapacity is multiplied by 10, so 250 is shown as 2500
                    // mAh.
                    designCapacity = batteryCharacteristics.DesignCapacity * 10;
                    name = GlobalizedApplication.Instance.GetResource("Tool_Battery_Name");
                }
                // Layout example: "<name> 20-2900-0000", then "<serial label> <serial>", then
                // "<capacity label> 7000 mAh". A null article or serial number prints as empty.
                BatteryInfo = string.Format("{0} {1}\n{2} {3}\n{4} {5} mAh", name, articleNumber ?? string.Empty, GlobalizedApplication.Instance.GetResource("Battery_SerialNumber"), serialNumber ?? string.Empty, GlobalizedApplication.Instance.GetResource("Battery_Capacity"), designCapacity);
            }
            else
            {
                BatteryInfo = string.Empty;
            }
        }

        /// <summary>
        /// Looks up the newest local firmware for the current article and hardware version on a
        /// background task that is not awaited. The flag check makes it run once per battery
        /// presence change.
        /// </summary>
        private void CheckLocalFirmwareVersions()
        {
            if (checkLocalFirmwareVersions)
            {
                checkLocalFirmwareVersions = false;
                Task.Run(() =>
                {
                    // The null-conditional reads let the lookup run even without characteristics;
                    // only the comparison below needs them.
                    var latestFirmware = firmwareService.GetLatestFirmwareVersion(batteryCharacteristics?.ArticleNumber, batteryCharacteristics?.HWVersion);
                    LatestFirmwareVersion = latestFirmware;
                    if (latestFirmware != null && batteryCharacteristics != null)
                    {
                        // The versions are compared as strings, so any textual difference marks an
                        // update as available.
                        if (latestFirmware.SWVersion != batteryCharacteristics.SWVersion.ToString())
                        {
                            FirmwareUpdateAvailable = true;
                            // Produces the same "SW: label old -> new" text as
                            // CheckFirmwareAvailability.
                            SoftwareVersionUpdateText = string.Format("SW: {0} {1} -> {2}", GlobalizedApplication.Instance.GetResource("DtString_Programmversion"), batteryCharacteristics.SWVersion, latestFirmware.SWVersion);
                        }
                        else
                        {
                            FirmwareUpdateAvailable = false;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// FirmwareUpdateAvailable is cleared first, so it becomes true only when the service
        /// reports a battery update for the current article, hardware and software version. With no
        /// characteristics it stays false. The characteristics are copied first, as a disconnect
        /// sets the field to null while the service is asked.
        /// </summary>
        private async Task CheckFirmwareAvailability(FirmwareType firmwareType)
        {
            FirmwareUpdateAvailable = false;
            var batteryCharacteristics = this.batteryCharacteristics;
            if (batteryCharacteristics != null)
            {
                // The query passes the article number, the firmware type, and the hardware and
                // software versions as strings.
                var latestVersions = await firmwareService.GetLatestFirmwareVersion(batteryCharacteristics?.ArticleNumber, firmwareType, batteryCharacteristics.HWVersion.ToString(), batteryCharacteristics.SWVersion.ToString());
                if (latestVersions.HasBatteryUpdate)
                {
                    // The first battery entry becomes the version that the update command uploads.
                    LatestFirmwareVersion = latestVersions[FirmwareType.Battery].First();
                    FirmwareUpdateAvailable = latestVersions.HasBatteryUpdate;
                    // Example: installed software 12 with an offered 13 gives "SW: <program
                    // version label> 12 -> 13".
                    SoftwareVersionUpdateText = string.Format("SW: {0} {1} -> {2}", GlobalizedApplication.Instance.GetResource("DtString_Programmversion"), batteryCharacteristics.SWVersion, latestVersions[FirmwareType.Battery].First().SWVersion);
                }
            }
        }

        /// <summary>
        /// Called for each BatteryData message. It maps the latest reading onto the gauges and
        /// status image, then refreshes the temperature.
        /// </summary>
        private void VisualizeBatteryData()
        {
            // Cycle count and, below, remaining capacity both use PercentageMin as their lower
            // limit and 10000 as their upper limit.
            CycleCount = batteryData.CycleCount.LimitDouble(Constants.PercentageMin, Constants.HardCycleCountLimit);

            // The int cast drops the fraction after limiting to 0..100, so 57.9 becomes 57 and is
            // shown as "57%". Setting StateOfCharge also updates FirmwareUpdateAllowed.
            StateOfCharge = (int)batteryData.AbsoluteStateOfCharge.LimitDouble(Constants.PercentageMin, Constants.PercentageMax);
            StateOfChargeString = $"{StateOfCharge}%";

            StateOfHealth = batteryData.StateOfHealth.LimitInt(Constants.PercentageMin, Constants.PercentageMax);
            StateOfHealthString = $"{StateOfHealth}%";

            Capacity = batteryData.RemainingCapacity.LimitDouble(Constants.PercentageMin, Constants.HardCapacityMax);

            // Records the result of CheckWithBitmask on the status word against the fixed mask.
            // The status image below depends only on state of health.
            hasErrors = batteryData.BatteryStatus.CheckWithBitmask(63488);

            // A health of 60 or less shows the warning image, and 61 or more shows the OK image.
            // ShowBatteryStatusInformation uses the same threshold for its text.
            if (StateOfHealth <= 60)
            {
                BatteryStatusImage = GlobalizedApplication.Instance.GetResource(ImageSource.WarningSource) as DrawingImage;
            }
            else
            {
                BatteryStatusImage = GlobalizedApplication.Instance.GetResource(ImageSource.OkSource) as DrawingImage;
            }

            // The temperature goes through the same conversion that a unit-system change uses.
            VisualizeUnitSystemDependantBatteryData();
        }

        /// <summary>
        /// Re-reads the firmware status message in the current language. The choice depends on
        /// whether a battery identity is known, matching the messages set on connect and
        /// disconnect.
        /// </summary>
        private void TranslateFirmwareMessages()
        {
            if (batteryCharacteristics == null)
            {
                FirmwareUpdateMessage = GlobalizedApplication.Instance.GetResource("Battery_CheckFirmwareVersion_Connect_message").ToString();
            }
            else
            {
                FirmwareUpdateMessage = GlobalizedApplication.Instance.GetResource("Battery_CheckFirmwareVersion_message").ToString();
            }
        }


        /// <summary>
        /// Reloads the information panel text of the selected tile from resources so that it
        /// follows a language change.
        /// </summary>
        private void VisualizeLanguageDependantBatteryData()
        {
            switch (selectedTileType)
            {
                case BatteryTileType.CycleCount:
                    ShowCycleCounterInformation();
                    break;
                case BatteryTileType.BatteryStatus:
                    ShowBatteryStatusInformation();
                    break;
                case BatteryTileType.Software:
                    ShowSoftwareInformation();
                    break;
                default:
                    break;
            }
        }

        private void VisualizeUnitSystemDependantBatteryData()
        {
            // batteryData.Temperature is treated as Kelvin and converted to the current unit
            // system.
            double convertedTemperature = unitService.ConvertTemperatureFromKelvin(batteryData.Temperature);
            // The value is limited to TempMin..TempMax and then rounded. For example, 298.4 K in
            // Celsius gives 25.25, which is shown as 25.
            Temperature = Math.Round(convertedTemperature.LimitDouble(TempMin, TempMax));
            // Appends the unit service's TemperatureType to the number.
            TemperatureString = $"{Temperature}{unitService.TemperatureType}";
        }

        /// <summary>
        /// Each tile command below sets Information to the tile's resource text and then toggles
        /// that tile's selection, so a second click on the same tile closes the panel.
        /// </summary>
        public ICommand ShowCycleCounterInformationCommand { get; set; }
        private void ShowCycleCounterInformation()
        {
            Information = GlobalizedApplication.Instance.GetResource("Battery_CycleCount_Info").ToString();
            HandleTileSelection(BatteryTileType.CycleCount);
        }

        public ICommand ShowBatteryStatusInformationCommand { get; set; }
        private void ShowBatteryStatusInformation()
        {
            // Uses the same threshold of 60 as the status image in VisualizeBatteryData.
            if (StateOfHealth <= 60)
            {
                Information = GlobalizedApplication.Instance.GetResource("Battery_Status_Info_Warning").ToString();
            }
            else
            {
                Information = GlobalizedApplication.Instance.GetResource("Battery_Status_Info_Ok").ToString();
            }

            HandleTileSelection(BatteryTileType.BatteryStatus);
        }

        public ICommand ShowSoftwareInformationCommand { get; set; }
        private void ShowSoftwareInformation()
        {
            Information = GlobalizedApplication.Instance.GetResource("Battery_Software_Info").ToString();
            HandleTileSelection(BatteryTileType.Software);
        }

        public ICommand StateOfChargeCommand { get; set; }
        private void StateOfChargeClicked()
        {
            Information = GlobalizedApplication.Instance.GetResource("Battery_StateOfCharge_Info").ToString();
            HandleTileSelection(BatteryTileType.StateOfCharge);
        }

        public ICommand StateOfHealthCommand { get; set; }
        private void StateOfHealthClicked()
        {
            Information = GlobalizedApplication.Instance.GetResource("Battery_StateOfHealth_Info").ToString();
            HandleTileSelection(BatteryTileType.StateOfHealth);
        }

        public ICommand BatteryTemperatureCommand { get; set; }
        private void BatteryTemperatureClicked()
        {
            Information = GlobalizedApplication.Instance.GetResource("Battery_Temperature_Info").ToString();
            HandleTileSelection(BatteryTileType.BatteryTemperature);
        }

        public ICommand UpdateFirmwareCommand { get; set; }

        /// <summary>
        /// Opens the confirmation only. The upload itself starts only from UpdateFirmwareCommand.
        /// </summary>
        public ICommand ShowConfirmUpdateCommand { get; set; }
        private void UpdateAvailableTileClicked()
        {
            ShowFirmwareUpdateConfirm = true;
        }

        public ICommand CancelUpdateCommand { get; set; }
        /// <summary>
        /// Closes the confirmation and both result messages. ShowFirmwareUpdateProgress and any
        /// running upload are left as they are.
        /// </summary>
        private void CancelUpdateClicked()
        {
            ShowFirmwareUpdateConfirm = false;
            ShowFirmwareUpdateFailed = false;
            ShowFirmwareUpdateSuccessful = false;
        }

        /// <summary>
        /// Flashes LatestFirmwareVersion into the battery. The polling worker is paused, the
        /// battery is switched to its bootloader through the HDQ interface, and the interface is
        /// closed. A BootloaderService on the same COM port then uploads the file and starts the
        /// application. The work runs on an unawaited task, so results reach the view only through
        /// the Show flags and messages.
        /// </summary>
        private void UpdateFirmwareClicked()
        {
            ShowFirmwareUpdateProgress = true;
            ShowFirmwareUpdateConfirm = false;
            ShowFirmwareUpdateFailed = false;
            // Reset so that the progress loop below starts from 0 on a repeat attempt.
            FirmwareUpdateProgress = 0;

            var task = Task.Run(async () =>
            {
                string comPort = null;
                try
                {
                    // The worker is paused and waited for before the port is used for the
                    // bootloader. The loop checks every 30 ms and has no timeout.
                    rescueToolService.Pause();

                    while (!rescueToolService.IsWorkerPaused)
                    {
                        Task.Delay(30).Wait();
                    }

                    // Get COM/Serial port
                    comPort = rescueToolService.GetComPort();

                    // Send command to set bootloader state
                    rescueToolService.SendCommand(new SetBatteryBootloaderStateCommand());

                    // The port name is read before the interface is closed, and the interface is
                    // closed before the BootloaderService below is given that port.
                    rescueToolService.CloseHDQInterface();

                    // With using, the prepared firmware is disposed at the end of the try block,
                    // after the upload and start.
                    using var firmware = await firmwareService.PrepareFirmwareForUpload(LatestFirmwareVersion);

                    // Also disposed at the end of the try block, after StartApplication.
                    using var deviceBoot = new BootloaderService(comPort);
                    var startBootloaderResult = deviceBoot.StartBootloader();
                    if (startBootloaderResult == AppCtrl_Ret_e.APPCTRL_RET_OK)
                    {
                        var bootloaderTask = deviceBoot.Upload(firmware.Path);

                        // Progress is polled every 250 ms. The loop also ends when GetProgress
                        // reaches 100 before the upload task finishes, in which case GetResult
                        // below blocks until the upload completes.
                        while (FirmwareUpdateProgress < 100 && !bootloaderTask.IsCompleted)
                        {
                            FirmwareUpdateProgress = deviceBoot.GetProgress();
                            Task.Delay(250).Wait();
                        }

                        // GetResult rethrows an exception from the upload, and the catch below
                        // reports it.
                        var uploadResult = bootloaderTask.GetAwaiter().GetResult();
                        // FLASHDLL_RET_OK is the success value. Every
                        // other value, for the upload and for StartApplication, is reported as a
                        // failure.
                        if (uploadResult != FlashDll_Ret_e.FLASHDLL_RET_OK)
                        {
                            FirmwareUpdateFailed(uploadResult.ToString());
                        }
                        else
                        {
                            // The application is started only after a successful upload.
                            var startApplicationResult = deviceBoot.StartApplication();
                            if (startApplicationResult != FlashDll_Ret_e.FLASHDLL_RET_OK)
                            {
                                FirmwareUpdateFailed(startApplicationResult.ToString());
                            }
                            else
                            {
                                FirmwareUpdateSuccessful();
                            }
                        }
                    }
                    else
                    {
                        // If the bootloader does not start, the upload is skipped and the result
                        // name selects the failure text.
                        FirmwareUpdateFailed(startBootloaderResult.ToString());
                    }
                }
                catch (Exception e)
                {
                    // Preparing the firmware, opening the port or uploading threw: the progress
                    // is closed and the failure shown.
                    Log.Logger.Error(e, "The battery firmware update failed");
                    ShowFirmwareUpdateFailed = true;
                    ShowFirmwareUpdateProgress = false;
                    FirmwareUpdateFailedMessage = GlobalizedApplication.Instance.GetResource("FirmwareUpdateFailed").ToString();
                }
                finally
                {
                    // Runs on success, failure and exception, so polling always resumes.
                    rescueToolService.Resume();
                }
            });
        }

        /// <summary>
        /// Closes the progress view and shows success. The confirmation was already closed when the
        /// update began.
        /// </summary>
        private void FirmwareUpdateSuccessful()
        {
            ShowFirmwareUpdateSuccessful = true;
            ShowFirmwareUpdateProgress = false;
        }

        private void FirmwareUpdateFailed(string error)
        {
            ShowFirmwareUpdateFailed = true;
            ShowFirmwareUpdateProgress = false;
            // The resource key is "Update_Fail_Message" followed by the enum value's name, so each
            // failure result needs its own resource entry.
            FirmwareUpdateFailedMessage = GlobalizedApplication.Instance.GetResource("Update_Fail_Message" + error).ToString();
        }

        /// <summary>
        /// Clicking the selected tile again deselects it and hides the panel. Clicking another tile
        /// moves the selection to that tile. selectedTileType is null when no tile is selected.
        /// </summary>
        private void HandleTileSelection(BatteryTileType clickedGauge)
        {
            // Check if the same tile was clicked
            if (clickedGauge != selectedTileType)
            {
                // Mark the old tile as "unselected"
                SetIsSelected(selectedTileType, false);

                // Mark the new tile as "selected"
                SetIsSelected(clickedGauge, true);

                // Since a new tile was clicked, make sure the information panel is visible
                InformationVisibility = Visibility.Visible;

                // Store the new tile as "last clicked"
                selectedTileType = clickedGauge;
            }
            else
            {
                // The same tile was clicked, mark it as "unselected"
                SetIsSelected(selectedTileType, false);

                // The same tile was clicked: toggle the visibility
                InformationVisibility = Visibility.Collapsed;

                // ... and make it not selected
                selectedTileType = null;
            }
        }

        /// <summary>
        /// Maps a tile type to its IsSelected property. Null, as passed on the first selection, and
        /// unlisted values change nothing.
        /// </summary>
        private void SetIsSelected(BatteryTileType? clickedGauge, bool isSelected)
        {
            switch (clickedGauge)
            {
                case BatteryTileType.StateOfCharge:
                    StateOfChargeIsSelected = isSelected;
                    break;
                case BatteryTileType.StateOfHealth:
                    StateOfHealthIsSelected = isSelected;
                    break;
                case BatteryTileType.BatteryTemperature:
                    TemperatureIsSelected = isSelected;
                    break;
                case BatteryTileType.CycleCount:
                    CycleCountIsSelected = isSelected;
                    break;
                case BatteryTileType.BatteryStatus:
                    BatteryStatusIsSelected = isSelected;
                    break;
                case BatteryTileType.Software:
                    SoftwareIsSelected = isSelected;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Battery readings are polled at BatteryRequestInterval only while the page is loaded.
        /// </summary>
        public ICommand PageLoadedCommand { get; set; }
        private void PageLoaded()
        {
            rescueToolService.Subscribe<BatteryData>(Constants.BatteryRequestInterval, messageToken, null);
        }
        public ICommand PageUnloadedCommand { get; set; }
        private void PageUnloaded()
        {
            // Logging data stays subscribed across page changes; only a disconnect in
            // HandleToolPresenceChanged unsubscribes it.
            rescueToolService.Unsubscribe<BatteryCharacteristics>(messageToken);
            rescueToolService.Unsubscribe<BatteryData>(messageToken);
        }

        /// <summary>
        /// Only calls the base method, which in MVVM Light unregisters this instance from
        /// MessengerInstance.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
        }
    }
}
