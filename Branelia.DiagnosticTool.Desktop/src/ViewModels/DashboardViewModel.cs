/*
 * Runs the live dashboard of a rescue tool. When the page loads it subscribes to periodic tool
 * data through the rescue tool service and receives the replies through a messenger keyed by a
 * private GUID token. It keeps the latest payload of each kind and turns it into gauge values plus
 * display strings in the current unit system and language. Tool presence messages start the
 * characteristics and logging requests or blank every gauge, and settings messages redraw unit- or
 * language-dependent text from the stored payloads. Gauge clicks toggle a selection, an
 * information panel and a highlight border, and send an animation message. Credentials messages
 * write identity numbers to the tool while its worker is paused.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.Extensions;
using Branelia.DiagnosticTool.Desktop.Messages;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Essentials.Extensions;
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.Messages;
using Branelia.DiagnosticTool.HDQ.ToolCommands;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.HIP;
using Branelia.DiagnosticTool.HIP.HIPModels;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.ViewModels
{
    /// <summary>
    /// Holds the bound gauge state and reacts to four messenger message types. The stored payload
    /// fields are the single source that every Visualize method redraws from.
    /// </summary>
    public class DashboardViewModel : ViewModelBase
    {
        /// <summary>
        /// Request intervals passed to the rescue tool service, bounds for the performance level,
        /// and the placeholder text shown before data arrives and after a reset.
        /// </summary>
        private class Constants
        {
            /// <summary>
            /// Repeat interval for the logging data subscription, which starts only after the delay
            /// below has passed.
            /// </summary>
            public const int ToolLoggingDataRequestInterval = 900000;
            /// <summary>
            /// Milliseconds, because it is passed to Task.Delay: logging requests begin 15 seconds
            /// after the tool is reported present.
            /// </summary>
            public const int ToolLoggingDataRequestIntervalDelay = 15000;
            /// <summary>
            /// PageLoaded uses these intervals. Pressure data is requested most often, and tool and
            /// battery temperatures share the same slower interval.
            /// </summary>
            public const uint RescueToolRequestInterval = 200;
            public const uint RescueToolTemperaturesRequestInterval = 5000;
            public const uint RescueToolPressureDataRequestInterval = 50;
            /// <summary>
            /// Bounds for the performance level, which has no Min or Max properties of its own.
            /// </summary>
            public const int PercentageMin = 0;
            public const int PercentageMax = 100;
            public const int HardCapacityMax = 10000;
            /// <summary>
            /// Placeholder written into every gauge string at start and by SetEmptyValues, so an
            /// empty gauge shows this text rather than a stale number.
            /// </summary>
            public const string EmptyValue = "-";
        }

        /// <summary>
        /// Starts true and is set back to true by SetEmptyValues, so pressure and oil temperature
        /// are drawn until a tool's characteristics report otherwise. It is also passed along when
        /// logging data is saved.
        /// </summary>
        private bool _hasPressureSensor = true;
        /// <summary>
        /// The same token is used for the ToolDataMessage registration and for every Subscribe and
        /// Unsubscribe call. Keep them identical when changing either one.
        /// </summary>
        private readonly Guid _messageToken = Guid.NewGuid();
        private readonly UnitService _unitService;
        private readonly RescueToolService _rescueToolService;
        private readonly DefinitionProvider _definitionProvider;
        private readonly SessionData _sessionData;
        private readonly HIPDefinitionProvider _hipDefinitionProvider;
        private readonly DiagnosticDataService _diagnosticDataService;

        /// <summary>
        /// Stays null until the first characteristics reply. VisualizeRescueToolCharacteristics
        /// checks for null, because a language change can call it earlier.
        /// </summary>
        private RescueToolCharacteristics _rescueToolCharacteristics;
        /// <summary>
        /// These payloads start as empty instances, so the unit- and language-dependent redraws can
        /// read them before the tool has sent anything, for example after a settings change on an
        /// empty dashboard.
        /// </summary>
        private RescueToolData _rescueToolData = new RescueToolData();
        private RescueToolTemperatureData _rescueToolTemperatureData = new RescueToolTemperatureData();
        private BatteryTemperatureData _batteryTemperatureData = new BatteryTemperatureData();
        private RescueToolPressureData _rescueToolPressureData = new RescueToolPressureData();

        /// <summary>
        /// Loaded once in the constructor and never refreshed. It is null if the provider returns
        /// no task or the constructor failed before this line, which the article lookup checks for.
        /// </summary>
        private readonly IList<ConfigurationModel> _configurationModels;

        /// <summary>
        /// All setup runs inside one try block. Any exception is logged and swallowed, so the
        /// instance is still created with only the fields assigned up to that point.
        /// </summary>
        public DashboardViewModel(UnitService unitService, DefinitionProvider definitionProvider, SessionData sessionData, RescueToolService rescueToolService, HIPDefinitionProvider hIPDefinitionProvider, DiagnosticDataService diagnosticDataService)
        {
            try
            {
                _unitService = unitService;
                _definitionProvider = definitionProvider;
                _sessionData = sessionData;
                _rescueToolService = rescueToolService;
                _hipDefinitionProvider = hIPDefinitionProvider;
                _diagnosticDataService = diagnosticDataService;

                // Presence, settings and credentials messages are registered without a token,
                // while tool data is registered only under _messageToken.
                MessengerInstance.Register<ToolPresenceChangedMessage>(this, HandleToolPresenceChanged);
                MessengerInstance.Register<ToolDataMessage>(this, _messageToken, HandleToolResponses);
                MessengerInstance.Register<SettingsChangedMessage>(this, HandleSettingsChanged);
                MessengerInstance.Register<ToolCredentialsMessage>(this, HandleToolCredentials);

                // Every gauge command routes to ShowInformationAndDoAnimation with its own
                // GaugeType. The page commands start and stop the periodic subscriptions.
                OilTemperatureCommand = new RelayCommand(OilTemperatureClicked);
                BridgeTemperatureCommand = new RelayCommand(BridgeTemperatureClicked);
                BatteryTemperatureCommand = new RelayCommand(BatteryTemperatureClicked);
                MotorTemperatureCommand = new RelayCommand(MotorTemperatureClicked);
                PressureSensorCommand = new RelayCommand(PressureSensorClicked);
                RPMCommand = new RelayCommand(RPMClicked);
                PerformanceLevelCommand = new RelayCommand(PerformanceLevelClicked);
                PowerCommand = new RelayCommand(PowerClicked);
                GearPositionCommand = new RelayCommand(GearPositionClicked);
                VoltageCommand = new RelayCommand(VoltageClicked);
                CurrentCommand = new RelayCommand(CurrentClicked);
                ShowInputCommand = new RelayCommand(ShowInput);
                PageLoadedCommand = new RelayCommand(PageLoaded);
                PageUnloadedCommand = new RelayCommand(PageUnloaded);

                // .Result waits synchronously for the definitions task. The null-conditional gives
                // a null list when the provider returns no task.
                _configurationModels = hIPDefinitionProvider.GetAllHIPDefinitions()?.Result;

                // Puts the temperature needles at the low end of their ranges, in display units,
                // before any reading arrives.
                BridgeTemperature = BridgeTemperatureMin;
                OilTemperature = OilTemperatureMin;
                BatteryTemperature = BatteryTemperatureMin;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Error in Dashboard constructor.");
            }
        }
        /// <summary>
        /// Set from the tool's characteristics. It decides whether pressure and oil temperature are
        /// redrawn.
        /// </summary>
        public bool HasPressureSensor
        {
            get => _hasPressureSensor;
            set
            {
                _hasPressureSensor = value;
                RaisePropertyChanged(nameof(HasPressureSensor));
            }
        }

        private Visibility _articleInputVisibility = Visibility.Collapsed;


        /// <summary>
        /// ShowInput makes this visible. It collapses again when characteristics arrive with both
        /// serial and article numbers, and on reset.
        /// </summary>
        public Visibility ArticleInputVisibility
        {
            get => _articleInputVisibility;
            set
            {
                _articleInputVisibility = value;
                RaisePropertyChanged(nameof(ArticleInputVisibility));
            }
        }

        private Visibility _showInformation = Visibility.Collapsed;

        /// <summary>
        /// Shown while a gauge is selected. A second click on the same gauge sets it to Hidden,
        /// which keeps its layout space, rather than Collapsed.
        /// </summary>
        public Visibility ShowInformation
        {
            get => _showInformation;
            set
            {
                _showInformation = value;
                RaisePropertyChanged(nameof(ShowInformation));
            }
        }

        private string _informationMessage;

        /// <summary>
        /// Can become null when no instruction resource exists for the clicked gauge, because of
        /// the null-conditional ToString.
        /// </summary>
        public string InformationMessage
        {
            get => _informationMessage;
            set
            {
                _informationMessage = value;
                RaisePropertyChanged(nameof(InformationMessage));
            }
        }

        /// <summary>
        /// The gauge bounds are computed on every read from the unit service rather than stored, so
        /// they follow a unit system change without extra notification.
        /// </summary>
        public int OilTemperatureMin => _unitService.ConvertTemperatureFromKelvinForGauge(253.15);//-20 º C

        public int OilTemperatureMax => _unitService.ConvertTemperatureFromKelvinForGauge(423.15);//150 º C


        /// <summary>
        /// Holds the rounded and limited value in display units. The matching string adds the unit
        /// suffix.
        /// </summary>
        private double _oilTemperature;

        public double OilTemperature
        {
            get => _oilTemperature;
            set
            {
                _oilTemperature = value;
                RaisePropertyChanged(nameof(OilTemperature));
            }
        }

        private string _oilTemperatureString = Constants.EmptyValue;

        public string OilTemperatureString
        {
            get => _oilTemperatureString;
            set
            {
                _oilTemperatureString = value;
                RaisePropertyChanged(nameof(OilTemperatureString));
            }
        }

        private bool _oilTemperatureIsSelected;

        public bool OilTemperatureIsSelected
        {
            get => _oilTemperatureIsSelected;
            set
            {
                _oilTemperatureIsSelected = value;
                RaisePropertyChanged(nameof(OilTemperatureIsSelected));
            }
        }

        /// <summary>
        /// Same range as the oil gauge, converted from Kelvin on each read.
        /// </summary>
        public int BridgeTemperatureMin => _unitService.ConvertTemperatureFromKelvinForGauge(253.15);//-20 ºC

        public int BridgeTemperatureMax => _unitService.ConvertTemperatureFromKelvinForGauge(423.15);//150 ºC

        private double _bridgeTemperature;

        public double BridgeTemperature
        {
            get => _bridgeTemperature;
            set
            {
                _bridgeTemperature = value;
                RaisePropertyChanged(nameof(BridgeTemperature));
            }
        }

        private string _bridgeTemperatureString = Constants.EmptyValue;

        public string BridgeTemperatureString
        {
            get => _bridgeTemperatureString;
            set
            {
                _bridgeTemperatureString = value;
                RaisePropertyChanged(nameof(BridgeTemperatureString));
            }
        }

        private bool _bridgeTemperatureIsSelected;

        public bool BridgeTemperatureIsSelected
        {
            get => _bridgeTemperatureIsSelected;
            set
            {
                _bridgeTemperatureIsSelected = value;
                RaisePropertyChanged(nameof(BridgeTemperatureIsSelected));
            }
        }

        public int BatteryTemperatureMin => _unitService.ConvertTemperatureFromKelvinForGauge(253.15);//-20 ºC

        /// <summary>
        /// The battery range ends lower than the oil and bridge ranges, and its readings arrive in
        /// Kelvin rather than Celsius.
        /// </summary>
        public int BatteryTemperatureMax => _unitService.ConvertTemperatureFromKelvinForGauge(353.15);//80 ºC

        private double _batteryTemperature;

        public double BatteryTemperature
        {
            get => _batteryTemperature;
            set
            {
                _batteryTemperature = value;
                RaisePropertyChanged(nameof(BatteryTemperature));
            }
        }

        private string _batteryTemperatureString = Constants.EmptyValue;

        public string BatteryTemperatureString
        {
            get => _batteryTemperatureString;
            set
            {
                _batteryTemperatureString = value;
                RaisePropertyChanged(nameof(BatteryTemperatureString));
            }
        }


        private bool _batteryTemperatureIsSelected;

        public bool BatteryTemperatureIsSelected
        {
            get => _batteryTemperatureIsSelected;
            set
            {
                _batteryTemperatureIsSelected = value;
                RaisePropertyChanged(nameof(BatteryTemperatureIsSelected));
            }
        }

        /// <summary>
        /// The pressure bounds are given in bar and converted to the current pressure unit on each
        /// read, so they match the converted readings they limit.
        /// </summary>
        public int PressureSensorMin => _unitService.ConvertPressureFromBarForGauge(0);
        public int PressureSensorMax => _unitService.ConvertPressureFromBarForGauge(720);

        private double _pressureSensor;

        public double PressureSensor
        {
            get => _pressureSensor;
            set
            {
                _pressureSensor = value;
                RaisePropertyChanged(nameof(PressureSensor));
            }
        }

        private string _pressureSensorString = Constants.EmptyValue;

        public string PressureSensorString
        {
            get => _pressureSensorString;
            set
            {
                _pressureSensorString = value;
                RaisePropertyChanged(nameof(PressureSensorString));
            }
        }
        private bool _pressureSensorIsSelected;

        public bool PressureSensorIsSelected
        {
            get => _pressureSensorIsSelected;
            set
            {
                _pressureSensorIsSelected = value;
                RaisePropertyChanged(nameof(PressureSensorIsSelected));
            }
        }

        /// <summary>
        /// The RPM range is fixed and not unit-converted. RPMString carries no unit suffix.
        /// </summary>
        public int RpmMin => 0;
        public int RpmMax => 5000;

        private double _rpm;

        public double RPM
        {
            get => _rpm;
            set
            {
                _rpm = value;
                RaisePropertyChanged(nameof(RPM));
            }
        }

        private string _rpmString = Constants.EmptyValue;

        public string RPMString
        {
            get => _rpmString;
            set
            {
                _rpmString = value;
                RaisePropertyChanged(nameof(RPMString));
            }
        }

        private bool _rpmIsSelected;

        public bool RPMIsSelected
        {
            get => _rpmIsSelected;
            set
            {
                _rpmIsSelected = value;
                RaisePropertyChanged(nameof(RPMIsSelected));
            }
        }

        /// <summary>
        /// Has no Min or Max property. It is limited with Constants.PercentageMin and
        /// PercentageMax, and SetEmptyValues resets it with a literal 0.
        /// </summary>
        private double _performanceLevel;

        public double PerformanceLevel
        {
            get => _performanceLevel;
            set
            {
                _performanceLevel = value;
                RaisePropertyChanged(nameof(PerformanceLevel));
            }
        }

        private string _performanceLevelString = Constants.EmptyValue;

        public string PerformanceLevelString
        {
            get => _performanceLevelString;
            set
            {
                _performanceLevelString = value;
                RaisePropertyChanged(nameof(PerformanceLevelString));
            }
        }

        private bool _performanceLevelIsSelected;

        public bool PerformanceLevelIsSelected
        {
            get => _performanceLevelIsSelected;
            set
            {
                _performanceLevelIsSelected = value;
                RaisePropertyChanged(nameof(PerformanceLevelIsSelected));
            }
        }

        /// <summary>
        /// Fixed power range. PowerString appends " W" to the limited value.
        /// </summary>
        public int PowerMin => 0;

        public int PowerMax => 1000;

        private double _power;

        public double Power
        {
            get => _power;
            set
            {
                _power = value;
                RaisePropertyChanged(nameof(Power));
            }
        }

        private string _powerString = Constants.EmptyValue;

        public string PowerString
        {
            get => _powerString;
            set
            {
                _powerString = value;
                RaisePropertyChanged(nameof(PowerString));
            }
        }

        private bool _powerIsSelected;

        public bool PowerIsSelected
        {
            get => _powerIsSelected;
            set
            {
                _powerIsSelected = value;
                RaisePropertyChanged(nameof(PowerIsSelected));
            }
        }

        /// <summary>
        /// Limited with LimitDouble rather than LimitInt, so fractional volts reach the gauge and
        /// the string.
        /// </summary>
        public int VoltageMin => 0;
        public int VoltageMax => 32;
        private double _voltage;

        public double Voltage
        {
            get => _voltage;
            set
            {
                _voltage = value;
                RaisePropertyChanged(nameof(Voltage));
            }
        }

        private string _voltageString = Constants.EmptyValue;

        public string VoltageString
        {
            get => _voltageString;
            set
            {
                _voltageString = value;
                RaisePropertyChanged(nameof(VoltageString));
            }
        }

        private bool _voltageIsSelected;

        public bool VoltageIsSelected
        {
            get => _voltageIsSelected;
            set
            {
                _voltageIsSelected = value;
                RaisePropertyChanged(nameof(VoltageIsSelected));
            }
        }

        /// <summary>
        /// Like voltage, current keeps its fraction and is shown with an " A" suffix.
        /// </summary>
        public int CurrentMin => 0;

        public int CurrentMax => 50;

        private double _current;

        public double Current
        {
            get => _current;
            set
            {
                _current = value;
                RaisePropertyChanged(nameof(Current));
            }
        }

        private string _currentString = Constants.EmptyValue;

        public string CurrentString
        {
            get => _currentString;
            set
            {
                _currentString = value;
                RaisePropertyChanged(nameof(CurrentString));
            }
        }

        private bool _currentIsSelected;

        public bool CurrentIsSelected
        {
            get => _currentIsSelected;
            set
            {
                _currentIsSelected = value;
                RaisePropertyChanged(nameof(CurrentIsSelected));
            }
        }
#pragma warning disable CS0649
        /// <summary>
        /// Writes through this public field skip the change notification that the Type property
        /// raises.
        /// </summary>
        public string type;

        /// <summary>
        /// Set only when the article number matches a configuration model. SetEmptyValues clears
        /// it.
        /// </summary>
        public string Type
        {
            get => type;
            set
            {
                type = value;
                RaisePropertyChanged(nameof(Type));
            }
        }
        private string state;
        /// <summary>
        /// Holds the localized text for the tool's system status, built in VisualizeRescueToolData.
        /// </summary>
        public string State
        {
            get => state;
            set
            {
                state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        private bool handleLight;

        /// <summary>
        /// HandleLightText reads this value, so the setter raises both notifications.
        /// </summary>
        public bool HandleLight
        {
            get => handleLight;
            set
            {
                handleLight = value;
                RaisePropertyChanged(nameof(HandleLight));
                RaisePropertyChanged(nameof(HandleLightText));
            }
        }

        /// <summary>
        /// The text is computed each time it is read; a change is raised for it with HandleLight.
        /// </summary>
        public string HandleLightText => HandleLight ? GlobalizedApplication.Instance.GetResource("FrontLightOn").ToString() : GlobalizedApplication.Instance.GetResource("FrontLightOff").ToString();

        private string maxPressure;

        /// <summary>
        /// Text for the tool's pressure limit with its unit suffix, rebuilt when the unit system
        /// changes.
        /// </summary>
        public string MaxPressure
        {
            get => maxPressure;
            set
            {
                maxPressure = value;
                RaisePropertyChanged(nameof(MaxPressure));
            }
        }
        /// <summary>
        /// Stage values are limited to this range before they reach the gauge.
        /// </summary>
        public int StageMin => 0;
        public int StageMax => 5;

        /// <summary>
        /// Gets or sets the stage.
        /// </summary>
        /// <value>
        /// The stage.
        /// </value>
        private int stage;

        /// <summary>
        /// Also raises StageContentValue, whose text is stored separately and set in
        /// VisualizeLanguageDependantToolData.
        /// </summary>
        public int Stage
        {
            get => stage;
            set
            {
                stage = value;
                RaisePropertyChanged(nameof(Stage));
                RaisePropertyChanged(nameof(StageContentValue));
            }
        }
        private string stageContentValue = Constants.EmptyValue;

        public string StageContentValue
        {
            get => stageContentValue;
            set
            {
                stageContentValue = value;
                RaisePropertyChanged(nameof(StageContentValue));
            }
        }
        /// <summary>
        /// Localized label followed by the sector number from the latest tool data. It is emptied
        /// on reset.
        /// </summary>
        private string sectorContentName;

        public string SectorContentName
        {
            get => sectorContentName;
            set
            {
                sectorContentName = value;
                RaisePropertyChanged(nameof(SectorContentName));
            }
        }

        /// <summary>
        /// Toggled only through SetIsSelected for GearPosition. This class stores no gear value.
        /// </summary>
        private bool _gearIsSelected;

        public bool GearIsSelected
        {
            get => _gearIsSelected;
            set
            {
                _gearIsSelected = value;
                RaisePropertyChanged(nameof(GearIsSelected));
            }
        }

        private string _toolInfo;

        /// <summary>
        /// Multi-line summary of type, article number, serial number and software, built from the
        /// characteristics and emptied on reset.
        /// </summary>
        public string ToolInfo
        {
            get => _toolInfo;
            set
            {
                _toolInfo = value;
                RaisePropertyChanged(nameof(ToolInfo));
            }
        }

        private string _articleNumber;

        /// <summary>
        /// Copied from each characteristics reply and read again for the configuration model
        /// lookup.
        /// </summary>
        public string ArticleNumber
        {
            get => _articleNumber;
            set
            {
                _articleNumber = value;
                RaisePropertyChanged(nameof(ArticleNumber));
            }
        }

        private string _revisionNumber;

        public string RevisionNumber
        {
            get => _revisionNumber;
            set
            {
                _revisionNumber = value;
                RaisePropertyChanged(nameof(RevisionNumber));
            }
        }

        private string _serialNumber;

        public string SerialNumber
        {
            get => _serialNumber;
            set
            {
                _serialNumber = value;
                RaisePropertyChanged(nameof(SerialNumber));
            }
        }
#pragma warning restore CS0649
        /// <summary>
        /// Passes the current HasPressureSensor flag with the record, so the saved data reflects
        /// the last characteristics received, or the default true.
        /// </summary>
        private void SaveToolLogData(ToolDataMessage message)
        {
            var toolLogData = message.Data as RescueToolLoggingData;

            _diagnosticDataService.Save(toolLogData, HasPressureSensor);
        }

        /// <summary>
        /// Redraws from stored payloads only, with no new tool request. Language changes rebuild
        /// the characteristics summary and the stage and sector text. Unit changes rebuild max
        /// pressure, pressure, both tool temperatures and battery temperature. Other categories are
        /// ignored.
        /// </summary>
        private void HandleSettingsChanged(SettingsChangedMessage message)
        {
            switch (message.Category)
            {
                case SettingsCategory.Language:
                    VisualizeRescueToolCharacteristics();
                    VisualizeLanguageDependantToolData();
                    break;
                case SettingsCategory.UnitSystem:
                    VisualizeUnitSystemDependantToolData();
                    VisualizeUnitSystemDependantToolPressureData();
                    VisualizeUnitSystemDependantToolTemperatureData();
                    VisualizeUnitSystemDependantBatteryTemperatureData();
                    break;
            }
        }

        /// <summary>
        /// Only the rescue tool's presence starts subscriptions. The HDQ interface's removal clears
        /// the display just as the tool's removal does, but its appearing subscribes nothing here.
        /// </summary>
        private void HandleToolPresenceChanged(ToolPresenceChangedMessage message)
        {
            // A present tool first gets a characteristics request with the same arguments that
            // HandleToolCredentials uses.
            if (message.ToolName == DeviceNames.RescueTool)
            {
                if (message.IsPresent)
                {
                    _rescueToolService.Subscribe<RescueToolCharacteristics>(0, _messageToken, 1);
                    // The logging subscription starts on a thread-pool task after the delay, so
                    // this handler returns at once rather than blocking for 15 seconds.
                    Task.Run(async () =>
                    {
                        await Task.Delay(Constants.ToolLoggingDataRequestIntervalDelay);
                        _rescueToolService.Subscribe<RescueToolLoggingData>(Constants.ToolLoggingDataRequestInterval, _messageToken);
                    });
                }
                else
                {
                    // Only the logging subscription ends here. The data, temperature and pressure
                    // subscriptions made in PageLoaded stay until PageUnloaded.
                    _rescueToolService.Unsubscribe<RescueToolLoggingData>(_messageToken);
                    SetEmptyValues();
                }
            }
            else if (message.ToolName == DeviceNames.None)
            {
                if (!message.IsPresent)
                {
                    _rescueToolService.Unsubscribe<RescueToolLoggingData>(_messageToken);
                    SetEmptyValues();
                }
            }
        }

        /// <summary>
        /// Dispatches on the payload's runtime simple type name. A subclass of one of these
        /// payloads has a different name and falls through every case. Each case stores its payload
        /// and redraws only the values that depend on it.
        /// </summary>
        private void HandleToolResponses(ToolDataMessage message)
        {
            if (message.ToolName == DeviceNames.RescueTool)
            {
                if (message.Data != null)
                {
                    switch (message.Data.GetType().Name)
                    {
                        case nameof(RescueToolCharacteristics):
                            _rescueToolCharacteristics = message.Data as RescueToolCharacteristics;
                            VisualizeRescueToolCharacteristics();
                            break;
                        case nameof(RescueToolData):
                            _rescueToolData = message.Data as RescueToolData;
                            VisualizeRescueToolData();
                            break;
                        case nameof(RescueToolTemperatureData):
                            _rescueToolTemperatureData = message.Data as RescueToolTemperatureData;
                            VisualizeUnitSystemDependantToolTemperatureData();
                            break;
                        // Logging data is not kept in a field. It is passed straight to the
                        // diagnostic data service.
                        case nameof(RescueToolLoggingData):
                            SaveToolLogData(message);
                            break;
                        case nameof(RescueToolPressureData):
                            _rescueToolPressureData = message.Data as RescueToolPressureData;
                            VisualizeUnitSystemDependantToolPressureData();
                            break;
                    }
                }
            }

            // A separate if rather than else-if. Because the tool names differ, a message still
            // reaches only one branch.
            if (message.ToolName == DeviceNames.Battery)
            {
                if (message.Data != null)
                {
                    // Of the battery responses, only battery temperature is handled here.
                    if (message.Data.GetType().Name == nameof(BatteryTemperatureData))
                    {
                        _batteryTemperatureData = message.Data as BatteryTemperatureData;
                        VisualizeUnitSystemDependantBatteryTemperatureData();
                    }
                }
            }
        }

        /// <summary>
        /// Pauses the service worker and polls IsWorkerPaused every 30 ms before writing, so the
        /// three set commands go out only once the worker reports paused. After Resume,
        /// characteristics and logging data are requested again so the new numbers are read back
        /// and shown. The final message tells other listeners that characteristics changed. The
        /// polling blocks whichever thread delivers the message.
        /// </summary>
        private void HandleToolCredentials(ToolCredentialsMessage message)
        {
            _rescueToolService.Pause();
            var setArticleNumberCommand = new SetArticleNumberCommand(message.ArticleNumber);
            var setSerialNumberCommand = new SetSerialNumberCommand(message.SerialNumber);
            var setRevisionCommand = new SetRevisionCommand(message.Revision);

            while (!_rescueToolService.IsWorkerPaused)
                System.Threading.Thread.Sleep(30);

            var responseArticleNumber = _rescueToolService.SendCommand(setArticleNumberCommand);
            var responseSerialNumber = _rescueToolService.SendCommand(setSerialNumberCommand);
            var responseRevision = _rescueToolService.SendCommand(setRevisionCommand);

            // Resume comes before the new subscriptions, so they are served by the running worker.
            _rescueToolService.Resume();

            _rescueToolService.Subscribe<RescueToolCharacteristics>(0, _messageToken, 1);
            _rescueToolService.Subscribe<RescueToolLoggingData>(0, _messageToken, 1);

            MessengerInstance.Send(new ToolNewCharacteristicMessage());
        }

        /// <summary>
        /// Brings the dashboard back to its no-tool look. Every numeric gauge returns to its
        /// minimum and every gauge string to the placeholder. Free-text fields are emptied, the
        /// article input is hidden, and HasPressureSensor becomes true so the next tool's pressure
        /// and oil readings are drawn until its characteristics arrive.
        /// </summary>
        private void SetEmptyValues()
        {
            BridgeTemperature = BridgeTemperatureMin;
            BridgeTemperatureString = Constants.EmptyValue;

            BatteryTemperature = BatteryTemperatureMin;
            BatteryTemperatureString = Constants.EmptyValue;

            OilTemperature = OilTemperatureMin;
            OilTemperatureString = Constants.EmptyValue;

            PressureSensor = PressureSensorMin;
            PressureSensorString = Constants.EmptyValue;

            RPM = RpmMin;
            RPMString = Constants.EmptyValue;

            PerformanceLevel = 0;
            PerformanceLevelString = Constants.EmptyValue;

            Power = PowerMin;
            PowerString = Constants.EmptyValue;

            Voltage = VoltageMin;
            VoltageString = Constants.EmptyValue;

            Current = CurrentMin;
            CurrentString = Constants.EmptyValue;

            Stage = StageMin;
            StageContentValue = Constants.EmptyValue;
            SectorContentName = string.Empty;
            Type = string.Empty;
            MaxPressure = string.Empty;
            HandleLight = false;

            ArticleInputVisibility = Visibility.Collapsed;
            ToolInfo = string.Empty;
            HasPressureSensor = true;
        }

        /// <summary>
        /// Copies the identity numbers and shows the article input when the serial or article
        /// number is null, empty or whitespace. ShowInput still checks the user's claims. Otherwise
        /// it hides an input left visible. It then looks up the model and type by article number
        /// and builds ToolInfo from localized labels, so a language change rebuilds the same text.
        /// HasPressureSensor is set last.
        /// </summary>
        private void VisualizeRescueToolCharacteristics()
        {
            if (_rescueToolCharacteristics != null)
            {
                var rescueToolType = string.Empty;
                ArticleNumber = _rescueToolCharacteristics.ArticleNumber;
                SerialNumber = _rescueToolCharacteristics.SerialNumber;
                RevisionNumber = _rescueToolCharacteristics.Revision;
                var softwareVersion = _rescueToolCharacteristics.SoftwareVersion;

                if (string.IsNullOrWhiteSpace(_rescueToolCharacteristics.SerialNumber) || string.IsNullOrWhiteSpace(_rescueToolCharacteristics.ArticleNumber))
                    ShowInput();
                else if (ArticleInputVisibility == Visibility.Visible)
                    ArticleInputVisibility = Visibility.Collapsed;

                if (_configurationModels != null)
                {
                    if (!string.IsNullOrWhiteSpace(ArticleNumber))
                    {
                        // Takes the first configuration model in which any article type lists the
                        // article number. Without a match, rescueToolType stays empty and Type
                        // keeps its previous value.
                        var model = _configurationModels.FirstOrDefault(x => x.ArticleTypes.Any(m => m.ArticleNumbers.Contains(ArticleNumber)));

                        if(model != null)
                        {
                            // For example, article number A listed under an article type named T
                            // of a model named M sets Type to T, and the summary reads "M T".
                            Type = model.ArticleTypes.Where(m => m.ArticleNumbers.Contains(ArticleNumber)).FirstOrDefault()?.Name;
                            rescueToolType = model.Model + " " + Type;
                        }
                        
                    }
                }
                ToolInfo = $"{GlobalizedApplication.Instance.GetResource("Type")}: {rescueToolType ?? string.Empty}\n{GlobalizedApplication.Instance.GetResource("ArticleNumber")}: {ArticleNumber ?? string.Empty}\n{GlobalizedApplication.Instance.GetResource("SerialNumber")}: {SerialNumber ?? string.Empty}\n{GlobalizedApplication.Instance.GetResource("Software")}: {softwareVersion ?? string.Empty}";
                // The pressure and temperature redraws that follow read this flag, so a tool
                // without a sensor stops updating the pressure and oil gauges.
                HasPressureSensor = _rescueToolCharacteristics.HasPressureSensor.CheckWithHasPressureSensorBitmask();
            }
            else
                ToolInfo = string.Empty;
        }

        /// <summary>
        /// Each reading is passed through LimitInt or LimitDouble with its gauge's bounds, and the
        /// string is built from that result, so the text and the needle show the same value.
        /// Interpolation formats numbers in the current culture. It ends by redrawing max pressure
        /// and the stage and sector text, which depend on this payload too.
        /// </summary>
        private void VisualizeRescueToolData()
        {
            Power = _rescueToolData.Power.LimitInt(PowerMin, PowerMax);
            PowerString = $"{Power} W";

            RPM = _rescueToolData.RPM.LimitInt(RpmMin, RpmMax);
            RPMString = RPM.ToString();

            PerformanceLevel = _rescueToolData.PerformanceLevel.LimitInt(Constants.PercentageMin, Constants.PercentageMax);
            PerformanceLevelString = $"{PerformanceLevel} %";

            Current = _rescueToolData.Current.LimitDouble(CurrentMin, CurrentMax);
            CurrentString = $"{Current} A";

            Voltage = _rescueToolData.Voltage.LimitDouble(VoltageMin, VoltageMax);
            VoltageString = $"{Voltage} V";

            HandleLight = _rescueToolData.HandleLight.CheckWithBitmask(2);

            Stage = _rescueToolData.Stage.LimitInt(StageMin, StageMax);

            // The resource key uses the enum member name of the status. A numeric status with no
            // defined member gives its number instead, for example 42 gives "ToolSystemState.42".
            State = GlobalizedApplication.Instance.GetResource($"ToolSystemState.{(ToolSystemState)_rescueToolData.SystemStatus}")?.ToString();

            VisualizeUnitSystemDependantToolData();
            VisualizeLanguageDependantToolData();
        }

        /// <summary>
        /// Uses the raw stage and sector numbers from the latest tool data after localized labels.
        /// It is called on each tool data update and on each language change.
        /// </summary>
        private void VisualizeLanguageDependantToolData()
        {
            StageContentValue = $"{GlobalizedApplication.Instance.GetResource("CurrentStage").ToString()} {_rescueToolData.Stage}";
            SectorContentName = $"{GlobalizedApplication.Instance.GetResource("StuckDetectedSector").ToString()} {_rescueToolData.Sector}";
        }

        /// <summary>
        /// Converts the pressure limit from bar with the gauge conversion and appends the current
        /// pressure unit name.
        /// </summary>
        private void VisualizeUnitSystemDependantToolData()
        {
            var maxPressure = _unitService.ConvertPressureFromBarForGauge(_rescueToolData.PressureLimit);
            MaxPressure = $"{maxPressure} {_unitService.PressureType}";
        }

        /// <summary>
        /// Runs only for a tool with a pressure sensor. Otherwise the gauge keeps what it last
        /// showed. The bar reading is converted first, then limited with the converted bounds, so
        /// both are in the same unit.
        /// </summary>
        private void VisualizeUnitSystemDependantToolPressureData()
        {
            if (HasPressureSensor)
            {
                var pressure = _unitService.ConvertPressureFromBar(_rescueToolPressureData.PressureSensor);
                // Math.Round defaults to rounding half to even, so 12.5 gives 12 and 13.5 gives
                // 14.
                PressureSensor = Math.Round(pressure.LimitDouble(PressureSensorMin, PressureSensorMax));
                PressureSensorString = $"{PressureSensor} {_unitService.PressureType}";
            }
        }

        /// <summary>
        /// Tool temperatures arrive in degrees Celsius. Oil temperature is drawn only when
        /// HasPressureSensor is true, while bridge temperature is drawn in every case.
        /// </summary>
        private void VisualizeUnitSystemDependantToolTemperatureData()
        {
            if (HasPressureSensor)
            {
                var oilTemperature = _unitService.ConvertTemperatureFromDegreesCelsius(_rescueToolTemperatureData.OilTemperature);
                OilTemperature = Math.Round(oilTemperature.LimitDouble(OilTemperatureMin, OilTemperatureMax));
                OilTemperatureString = $"{OilTemperature} {_unitService.TemperatureType}";
            }

            var bridgeTemperature = _unitService.ConvertTemperatureFromDegreesCelsius(_rescueToolTemperatureData.BridgeTemperature);
            BridgeTemperature = Math.Round(bridgeTemperature.LimitDouble(BridgeTemperatureMin, BridgeTemperatureMax));
            BridgeTemperatureString = $"{BridgeTemperature} {_unitService.TemperatureType}";

        }

        /// <summary>
        /// Battery readings arrive in Kelvin and use a different conversion from the tool
        /// temperatures. Limiting and rounding work the same way.
        /// </summary>
        private void VisualizeUnitSystemDependantBatteryTemperatureData()
        {
            var batteryTemperature = _unitService.ConvertTemperatureFromKelvin(_batteryTemperatureData.Temperature);
            BatteryTemperature = Math.Round(batteryTemperature.LimitDouble(BatteryTemperatureMin, BatteryTemperatureMax));
            BatteryTemperatureString = $"{BatteryTemperature} {_unitService.TemperatureType}";
        }
        /// <summary>
        /// Makes the article input visible only when HasClaim returns true for these user types.
        /// Otherwise the visibility is left unchanged. It is also bound to ShowInputCommand.
        /// </summary>
        private void ShowInput()
        {
            if (_sessionData.User.HasClaim(UserType.fabricationengineer, UserType.researchanddevelopment))
                ArticleInputVisibility = Visibility.Visible;
        }

        public ICommand ShowInputCommand { get; set; }

        #region animation

        private double _currentToolAnglePosition;

        /// <summary>
        /// The current angle of the tool model shown beside the gauges.
        /// </summary>
        public double CurrentToolAnglePosition
        {
            get => _currentToolAnglePosition;
            set
            {
                _currentToolAnglePosition = value;
                RaisePropertyChanged(nameof(CurrentToolAnglePosition));
            }
        }

        private string _lastAnimationSender;

        /// <summary>
        /// ShowInformationAndDoAnimation parses this as a GaugeType name to learn which gauge was
        /// shown last.
        /// </summary>
        public string LastAnimationSender
        {
            get => _lastAnimationSender;
            set
            {
                _lastAnimationSender = value;
                RaisePropertyChanged(nameof(LastAnimationSender));
            }
        }

        private Visibility _toolHighlightBorderVisibility = Visibility.Collapsed;

        /// <summary>
        /// The border geometry comes from the dashboard definition of the clicked gauge.
        /// </summary>
        public Visibility ToolHighlightBorderVisibility
        {
            get => _toolHighlightBorderVisibility;
            set
            {
                _toolHighlightBorderVisibility = value;
                RaisePropertyChanged(nameof(ToolHighlightBorderVisibility));
            }
        }



        private Thickness _toolHighlightBorderMargin;

        public Thickness ToolHighlightBorderMargin
        {
            get => _toolHighlightBorderMargin;
            set
            {
                _toolHighlightBorderMargin = value;
                RaisePropertyChanged(nameof(ToolHighlightBorderMargin));
            }
        }


        private int _toolHighlightBorderWidth;

        public int ToolHighlightBorderWidth
        {
            get => _toolHighlightBorderWidth;
            set
            {
                _toolHighlightBorderWidth = value;
                RaisePropertyChanged(nameof(ToolHighlightBorderWidth));
            }
        }

        private int _toolHighlightBorderHeight;

        public int ToolHighlightBorderHeight
        {
            get => _toolHighlightBorderHeight;
            set
            {
                _toolHighlightBorderHeight = value;
                RaisePropertyChanged(nameof(ToolHighlightBorderHeight));
            }
        }

        #region commands

        /// <summary>
        /// Each click handler only forwards its own GaugeType to the shared toggle logic.
        /// </summary>
        private void OilTemperatureClicked()
        {
            ShowInformationAndDoAnimation(GaugeType.OilTemperature);
        }

        private void BridgeTemperatureClicked()
        {
            ShowInformationAndDoAnimation(GaugeType.BridgeTemperature);
        }

        private void BatteryTemperatureClicked()
        {
            ShowInformationAndDoAnimation(GaugeType.BatteryTemperature);
        }

        /// <summary>
        /// Motor temperature has no selection flag in SetIsSelected, so its click only changes the
        /// panel, the border and the animation.
        /// </summary>
        private void MotorTemperatureClicked()
        {
            ShowInformationAndDoAnimation(GaugeType.MotorTemperature);
        }

        private void PressureSensorClicked()
        {
            ShowInformationAndDoAnimation(GaugeType.PressureSensor);
        }

        private void RPMClicked()
        {
            ShowInformationAndDoAnimation(GaugeType.RPM);
        }

        private void PerformanceLevelClicked()
        {
            ShowInformationAndDoAnimation(GaugeType.PerformanceLevel);
        }

        private void PowerClicked()
        {
            ShowInformationAndDoAnimation(GaugeType.Power);
        }
        private void GearPositionClicked()
        {
            ShowInformationAndDoAnimation(GaugeType.GearPosition);
        }

        private void VoltageClicked()
        {
            ShowInformationAndDoAnimation(GaugeType.Voltage);
        }
        private void CurrentClicked()
        {
            ShowInformationAndDoAnimation(GaugeType.Current);
        }

        /// <summary>
        /// With no definition, only an empty animation message is sent and nothing else changes.
        /// Clicking the gauge already shown hides the panel and border and deselects it. Clicking
        /// any other gauge deselects the old one, selects the new one and shows its border and
        /// instructions. Both of these branches then send the definition's angle, vector and gauge
        /// name.
        /// </summary>
        void ShowInformationAndDoAnimation(GaugeType clickedGauge)
        {
            var newDefinition = _definitionProvider.GetDashboardDefinitionByGaugeType(clickedGauge);

            if (newDefinition != null)
            {
                // If LastAnimationSender is null or not a GaugeType name, no gauge was shown before:
                // TryParse leaves the default enum value, which only goes through SetIsSelected.
                if (Enum.TryParse(LastAnimationSender, out GaugeType oldDefinitionGaugeType) && oldDefinitionGaugeType == clickedGauge)
                {
                    ShowInformation = Visibility.Hidden;
                    ToolHighlightBorderVisibility = Visibility.Collapsed;
                    SetIsSelected(oldDefinitionGaugeType, false);
                }
                else
                {
                    SetIsSelected(oldDefinitionGaugeType, false);
                    SetIsSelected(clickedGauge, true);
                    ShowInformation = Visibility.Visible;
                    ToolHighlightBorderMargin = newDefinition.ToolHighlightBorderMargin.ToMargin();
                    ToolHighlightBorderHeight = newDefinition.ToolHighlightBorderHeight;
                    ToolHighlightBorderWidth = newDefinition.ToolHighlightBorderWidth;
                    ToolHighlightBorderVisibility = Visibility.Visible;

                    // The key is the prefix plus the enum name, for example GaugeType.RPM reads
                    // "DashboardInstructionsRPM".
                    var resourceKey = $"DashboardInstructions{clickedGauge}";
                    InformationMessage = GlobalizedApplication.Instance.GetResource(resourceKey)?.ToString();
                }

                MessengerInstance.Send(new ToolAnimationMessage
                {
                    Angle = newDefinition.Angle,
                    Vector = newDefinition.Vector.ToVector3D(),
                    Sender = newDefinition.GaugeType.ToString()
                });
            }
            else
            {
                MessengerInstance.Send(new ToolAnimationMessage());
            }
        }

        /// <summary>
        /// Maps a gauge type to its IsSelected property. MotorTemperature and any other value
        /// change nothing.
        /// </summary>
        private void SetIsSelected(GaugeType clickedGauge, bool isSelected)
        {
            switch (clickedGauge)
            {
                case GaugeType.OilTemperature:
                    OilTemperatureIsSelected = isSelected;
                    break;
                case GaugeType.BridgeTemperature:
                    BridgeTemperatureIsSelected = isSelected;
                    break;
                case GaugeType.BatteryTemperature:
                    BatteryTemperatureIsSelected = isSelected;
                    break;
                case GaugeType.PressureSensor:
                    PressureSensorIsSelected = isSelected;
                    break;
                case GaugeType.RPM:
                    RPMIsSelected = isSelected;
                    break;
                case GaugeType.PerformanceLevel:
                    PerformanceLevelIsSelected = isSelected;
                    break;
                case GaugeType.Power:
                    PowerIsSelected = isSelected;
                    break;
                case GaugeType.Voltage:
                    VoltageIsSelected = isSelected;
                    break;
                case GaugeType.Current:
                    CurrentIsSelected = isSelected;
                    break;
                case GaugeType.GearPosition:
                    GearIsSelected = isSelected;
                    break;
                case GaugeType.MotorTemperature:
                    break;
                default:
                    break;
            }
        }

        #endregion
        #endregion


        public ICommand OilTemperatureCommand { get; set; }

        public ICommand BridgeTemperatureCommand { get; set; }

        public ICommand BatteryTemperatureCommand { get; set; }
        public ICommand MotorTemperatureCommand { get; set; }
        public ICommand PressureSensorCommand { get; set; }

        public ICommand RPMCommand { get; set; }

        public ICommand PerformanceLevelCommand { get; set; }

        public ICommand PowerCommand { get; set; }

        public ICommand GearPositionCommand { get; set; }

        public ICommand VoltageCommand { get; set; }
        public ICommand CurrentCommand { get; set; }

        public ICommand PageLoadedCommand { get; set; }

        /// <summary>
        /// Starts the four periodic requests while the dashboard is shown. Battery temperature is
        /// requested through the rescue tool service, but its replies arrive under the Battery tool
        /// name. Characteristics and logging data are requested from the presence and credentials
        /// handlers instead.
        /// </summary>
        private void PageLoaded()
        {
            _rescueToolService.Subscribe<RescueToolData>(Constants.RescueToolRequestInterval, _messageToken);
            _rescueToolService.Subscribe<RescueToolTemperatureData>(Constants.RescueToolTemperaturesRequestInterval, _messageToken);
            _rescueToolService.Subscribe<BatteryTemperatureData>(Constants.RescueToolTemperaturesRequestInterval, _messageToken);
            _rescueToolService.Subscribe<RescueToolPressureData>(Constants.RescueToolPressureDataRequestInterval, _messageToken);
        }

        public ICommand PageUnloadedCommand { get; set; }

        /// <summary>
        /// Stops the characteristics request and the four periodic requests. The logging
        /// subscription and the messenger registrations are not touched here.
        /// </summary>
        private void PageUnloaded()
        {
            _rescueToolService.Unsubscribe<RescueToolCharacteristics>(_messageToken);
            _rescueToolService.Unsubscribe<RescueToolData>(_messageToken);
            _rescueToolService.Unsubscribe<RescueToolTemperatureData>(_messageToken);
            _rescueToolService.Unsubscribe<BatteryTemperatureData>(_messageToken);
            _rescueToolService.Unsubscribe<RescueToolPressureData>(_messageToken);
        }

        /// <summary>
        /// Only forwards to ViewModelBase.Cleanup, which in MVVM Light unregisters this instance
        /// from its messenger. Tool service subscriptions are not released here.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
        }
    }
}
