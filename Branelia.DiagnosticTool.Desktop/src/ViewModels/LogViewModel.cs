/*
 * Shows the fault logs read from a rescue tool through the interconnect module and keeps the
 * details of one selected entry for the view. Tool presence messages start and stop a subscription
 * on the rescue tool service. Replies come back as tool data messages under this instance's token,
 * are split by index into new and old lists, and are then passed to the diagnostic data service
 * for storage. Picking an entry in either list sets SelectedToolLog, whose setter refreshes every
 * detail property, and temperatures and pressure are converted through the unit service. Loading
 * the view requests the logs once, and the loaded flag also decides whether periodic polling
 * starts at once or after a delay.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.DataAccess.Models;
using Branelia.DiagnosticTool.Desktop.Extensions;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.Messages;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using WPFSharp.Globalizer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Branelia.DiagnosticTool.Desktop.ViewModels
{
    public class LogViewModel : ViewModelBase
    {
        public const int ToolLogsRequestInterval = 900000; // 15 minutes
        public const int ToolLogsRequestIntervalDelay = 20000; // 20 seconds
        /// <summary>
        /// Passed as the token to every Subscribe and Unsubscribe call and to the ToolDataMessage
        /// registration, so this instance's subscriptions and their replies are tied together.
        /// </summary>
        private readonly Guid messageToken = Guid.NewGuid();

        #region ViewModel Properties

        /// <summary>
        /// Set by PageLoaded and cleared by PageUnloaded; read when the interconnect module
        /// appears, to choose between subscribing at once or after the delay.
        /// </summary>
        private bool viewIsLoaded = false;
        /// <summary>
        /// Also read inside the delayed task, so a module that leaves during the wait does not get
        /// subscribed.
        /// </summary>
        private bool interconnectModulePresent = false;
        private readonly DefinitionProvider definitionProvider;
        public readonly UnitService UnitService;
        private readonly DiagnosticDataService diagnosticDataService;
        private readonly RescueToolService rescueToolService;
        private readonly IMapper mapper;
        private readonly SessionData sessionData;

        // History
        private DateTime lastHIPInspectionDate = DateTime.MinValue;
        
        /// <summary>
        /// Latest reply from the tool; stored before processing because VisualizeErrorLogsData and
        /// SaveDiagnosticToolLogs both read it instead of taking it as a parameter.
        /// </summary>
        private RescueToolErrorLogsData rescueToolErrorLogsData;

        // Fault Log
        private ObservableCollection<ToolLog> newToolLogs = null;
        /// <summary>
        /// Both lists stay null until the first reply, which is why clearing them elsewhere uses
        /// the null-conditional operator.
        /// </summary>
        private ObservableCollection<ToolLog> oldToolLogs = null;
        private ToolLog newListSelectedToolLog = null;
        private ToolLog oldListSelectedToolLog = null;
        private ToolLog selectedToolLog = null;
        #endregion

        #region Constructor(s)
        public LogViewModel(IMapper mapper,
            DefinitionProvider definitionProvider,
            UnitService unitService,
            RescueToolService rescueToolService, 
            DiagnosticDataService diagnosticDataService, SessionData sessionData)
        {
            this.mapper = mapper;
            this.definitionProvider = definitionProvider;
            this.diagnosticDataService = diagnosticDataService;
            
            this.rescueToolService = rescueToolService;
            this.UnitService = unitService;

            this.sessionData = sessionData;
            // Register the message handlers
            MessengerInstance.Register<ToolPresenceChangedMessage> (this, HandleToolPresenceChanged);
            // ToolDataMessage is registered under messageToken, while presence changes are
            // received from every sender without a token.
            MessengerInstance.Register<ToolDataMessage>(this, messageToken, HandleToolResponses);

            // This command will call the PageLoaded when the view is loaded
            PageLoadedCommand = new RelayCommand(PageLoaded);

            // This command will call the PageUnloaded when the view is unloaded
            PageUnloadedCommand = new RelayCommand(PageUnloaded);
        }

        #endregion

        #region View presentation properties

        #region Logs
        public ObservableCollection<ToolLog> NewToolLogs
        {
            get
            {
                return this.newToolLogs;
            }
            set
            {
                this.newToolLogs = value;
                this.RaisePropertyChanged(nameof(NewToolLogs));
            }
        }
        public ObservableCollection<ToolLog> OldToolLogs
        {
            get
            {
                return this.oldToolLogs;
            }
            set
            {
                this.oldToolLogs = value;
                this.RaisePropertyChanged(nameof(OldToolLogs));
            }
        }
        public ToolLog NewListSelectedToolLog
        {
            get => newListSelectedToolLog;
            set
            {
                newListSelectedToolLog = value;
                // Only a non-null value moves the selection, so clearing this list's selection
                // leaves SelectedToolLog as it is. Setting the other list to null does not bounce
                // back here, because that setter skips the null case, so the two setters cannot
                // recurse.
                if(value != null)
                {
                    SelectedToolLog = value;
                    OldListSelectedToolLog = null;
                }
                RaisePropertyChanged(nameof(NewListSelectedToolLog));
            }
        }
        public ToolLog OldListSelectedToolLog
        {
            get => oldListSelectedToolLog;
            set
            {
                this.oldListSelectedToolLog = value;
                // Mirror of the new-list setter: choosing an old entry deselects the new list.
                if (value != null)
                {
                    SelectedToolLog = value;
                    NewListSelectedToolLog = null;
                }
                RaisePropertyChanged(nameof(OldListSelectedToolLog));
            }
        }

        public DateTime LastHIPInspectionDate
        {
            get => lastHIPInspectionDate;
            set
            {
                this.lastHIPInspectionDate = value;
                // The date is shown only through these two strings, so both are refreshed when it
                // changes.
                RaisePropertyChanged(nameof(LogViewModel.HistoryLogSinceLastInspection));
                RaisePropertyChanged(nameof(LogViewModel.HistoryLogBeforeLastInspection));
            }
        }


        private string LastHipInspectionString
        {
            get
            {
                // DateTime.MinValue marks that no inspection is known and gives an empty string,
                // so the headings then read just the localized word followed by a space.
                if (this.lastHIPInspectionDate != DateTime.MinValue)
                {
                    return this.LastHIPInspectionDate.ToShortDateString();
                }

                return string.Empty;
            }
        }

        public string HistoryLogSinceLastInspection
        {
            get
            {
                // The resource lookup may return null; the ?. keeps that from throwing, and the
                // heading then starts with a blank.
                string since = GlobalizedApplication.Instance.GetResource("Since")?.ToString();
                return $"{since} {LastHipInspectionString}";
            }
        }

        public string HistoryLogBeforeLastInspection
        {
            get
            {
                string before = GlobalizedApplication.Instance.GetResource("Before")?.ToString();
                return $"{before} {LastHipInspectionString}";
            }
        }
        
        #endregion

        #region Current Fault Status Detail

        public ToolLog SelectedToolLog
        {
            get => this.selectedToolLog;
            set
            {
                // Every detail property reads from SelectedToolLog, so each one is raised here; a
                // new detail property must be added to this list or the view will not update it.
                selectedToolLog = value;
                RaisePropertyChanged(nameof(Description));
                RaisePropertyChanged(nameof(Solution));

                RaisePropertyChanged(nameof(OilTemperature));
                RaisePropertyChanged(nameof(BridgeTemperature));
                RaisePropertyChanged(nameof(MotorTemperature));
                RaisePropertyChanged(nameof(OilPressure));

                RaisePropertyChanged(nameof(BatteryVoltage));
                RaisePropertyChanged(nameof(Speed));
                RaisePropertyChanged(nameof(FilteredTorque));

                RaisePropertyChanged(nameof(BatteryCurrent));

                RaisePropertyChanged(nameof(Stage));
                RaisePropertyChanged(nameof(OutputPower));
                
                RaisePropertyChanged(nameof(BatteryTemperature));
                RaisePropertyChanged(nameof(MotorCurrent));

                RaisePropertyChanged(nameof(TimeInterval));

                RaisePropertyChanged(nameof(ToolHighlightBorderHeight));
                RaisePropertyChanged(nameof(ToolHighlightBorderWidth));
                RaisePropertyChanged(nameof(ToolHighlightBorderMargin));
            }
        }

        public string Description => SelectedToolLog?.Description;

        public string Solution => SelectedToolLog?.Solution;

        public double? OilTemperature
        {
            get
            {
                if (SelectedToolLog != null)
                {
                    // Converted to the user's temperature unit, then rounded to a whole number;
                    // Math.Round rounds half to even by default, so 21.5 gives 22 and 22.5 also
                    // gives 22.
                    return Math.Round(UnitService.ConvertTemperatureFromDegreesCelsius(SelectedToolLog.TemperatureOil_kC));
                }

                return null;
            }
        }

        public double? BridgeTemperature
        {
            get
            {
                if (SelectedToolLog != null)
                {
                    return Math.Round(UnitService.ConvertTemperatureFromDegreesCelsius(SelectedToolLog.TemperatureBridge_kC));
                }

                return null;
            }
        }

        public double? MotorTemperature
        {
            get
            {
                if (SelectedToolLog != null)
                {
                    return Math.Round(UnitService.ConvertTemperatureFromDegreesCelsius(SelectedToolLog.TemperatureMotor_kC));
                }

                return null;
            }
        }

        public double? OilPressure
        {
            get
            {
                if (SelectedToolLog != null)
                {
                    // Pressure goes through the unit service's bar conversion and is rounded the
                    // same way as the temperatures.
                    return Math.Round(UnitService.ConvertPressureFromBar(SelectedToolLog.PressureOil_kC));
                }

                return null;
            }
        }

        /// <summary>
        /// Unlike the temperatures and the pressure, these values are passed on unconverted and
        /// unrounded.
        /// </summary>
        public double? BatteryVoltage => SelectedToolLog?.VoltageBattery_kV;

        public double? Speed => SelectedToolLog?.Speed_krpm;

        public double? FilteredTorque => SelectedToolLog?.FilteredTorque_Nm;

        public double? BatteryCurrent => SelectedToolLog?.BatteryCurrent_A;

        public double? Stage => SelectedToolLog?.Stage;

        public long? OutputPower => SelectedToolLog?.OutputPower;

        public double? BatteryTemperature
        {
            get
            {
                if (SelectedToolLog != null)
                {
                    return Math.Round(UnitService.ConvertTemperatureFromDegreesCelsius(SelectedToolLog.TemperatureBattery_kC));
                }
                return null;
            }
        }

        public double? MotorCurrent => SelectedToolLog?.MotorCurrent_kA;

        public double? TimeInterval => SelectedToolLog?.TimeStamp;

        /// <summary>
        /// The unit labels for the converted values come from the same service that converts them.
        /// </summary>
        public string TemperatureType => UnitService.TemperatureType;

        public string PressureType => UnitService.PressureType;

        /// <summary>
        /// With no selection these fall back to zero and to a zero Thickness, so the highlight
        /// border collapses instead of binding to null.
        /// </summary>
        public int? ToolHighlightBorderWidth => SelectedToolLog?.ToolHighlightBorderWidth ?? 0;

        public int? ToolHighlightBorderHeight => SelectedToolLog?.ToolHighlightBorderHeight ?? 0;

        public System.Windows.Thickness? ToolHighlightBorderMargin => SelectedToolLog?.ToolHighlightBorderMargin ?? new System.Windows.Thickness(0);

        #endregion

        #endregion

        #region Message handlers

        private void HandleToolPresenceChanged(ToolPresenceChangedMessage message)
        {
            // Only the interconnect module starts polling; the hydraulic tool branch below reacts
            // only to that tool leaving.
            if (message.ToolName == Constants.ToolType.InterconnectModuleToolTypeName)
            {
                interconnectModulePresent = message.IsPresent;
                if (message.IsPresent)
                {
                    // When the view is not loaded, PageLoaded has not sent a one-time request, so
                    // periodic polling starts after ToolLogsRequestIntervalDelay. This runs on a
                    // pool thread and subscribes only if the tool has not left during the wait.
                    if (!viewIsLoaded)
                    {
                        Task.Run(async () =>
                        {
                            await Task.Delay(ToolLogsRequestIntervalDelay);
                            if (interconnectModulePresent)
                                rescueToolService.Subscribe<RescueToolErrorLogsData>(ToolLogsRequestInterval, messageToken);
                        });
                    }
                    else
                    {
                        rescueToolService.Subscribe<RescueToolErrorLogsData>(ToolLogsRequestInterval, messageToken);
                    }
                }
                else
                {
                    // Stopping the periodic subscription and clearing the display keeps old logs
                    // from staying on screen after the module disconnects.
                    rescueToolService.Unsubscribe<RescueToolErrorLogsData>(messageToken);
                    SetEmptyValues();
                }
            }
            else if (message.ToolName == Constants.ToolType.HydraulicToolToolTypeName)
            {
                // A hydraulic tool appearing needs no action; its removal is handled like the
                // module leaving.
                if (!message.IsPresent)
                {
                    rescueToolService.Unsubscribe<RescueToolErrorLogsData>(messageToken);
                    SetEmptyValues();
                }
            }
        }

        private void SetEmptyValues()
        {
            // Runs on the UI dispatcher because presence messages may arrive on another thread and
            // the collections are bound to the view. The lists are cleared in place, so the same
            // collection instances stay bound.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                this.NewToolLogs?.Clear();
                this.OldToolLogs?.Clear();
                this.SelectedToolLog = null;
                lastHIPInspectionDate = DateTime.MinValue;
            });
        }

        private void HandleToolResponses(ToolDataMessage message)
        {
            if (message.ToolName == Constants.ToolType.InterconnectModuleToolTypeName)
            {
                if (message.Data != null)
                {
                    // Dispatch is by the runtime type name, so data of any other type from the
                    // module is ignored.
                    switch (message.Data.GetType().Name)
                    {
                        case nameof(RescueToolErrorLogsData):
                            // The reply is stored first, then shown, then saved; saving uses the
                            // full mapped list, including entries that are not displayed.
                            rescueToolErrorLogsData = (RescueToolErrorLogsData)message.Data;
                            var diagnosticLogs = VisualizeErrorLogsData();
                            SaveDiagnosticToolLogs(diagnosticLogs);
                            break;
                    }

                }
            }
        }


        #endregion

        #region Specialized methods to fill the data

        private List<DiagnosticToolLog> VisualizeErrorLogsData()
        {
            // AutoMapper maps a null source collection to an empty list by default, so a reply
            // without Errors falls into the else branch below.
            var diagnosticLogs = mapper.Map<ErrorLogDataStruct[], List<DiagnosticToolLog>>(rescueToolErrorLogsData?.Errors);
            if (diagnosticLogs.Any())
            {
                var diagnosticToolLogItems = mapper.Map<List<DiagnosticToolLog>, List<ToolLog>>(diagnosticLogs);
                if (diagnosticToolLogItems != null)
                {
                    diagnosticToolLogItems = definitionProvider.FillToolLogDefinitions(diagnosticToolLogItems);
                    // The index decides the list: for example, an entry with Index 5 goes to the
                    // new list, 150 goes to the old list and 250 goes to the notify group. Null
                    // items fail every comparison, because a lifted comparison with null is false,
                    // so they are dropped.
                    var newToolLogsList = diagnosticToolLogItems.Where(x => x?.Index < 100);
                    this.NewToolLogs = new ObservableCollection<ToolLog>(newToolLogsList);
                    
                    var oldToolLogsList = diagnosticToolLogItems.Where(x => x?.Index >= 100 && x?.Index < 200);
                    this.OldToolLogs = new ObservableCollection<ToolLog>(oldToolLogsList);

                    var notifyToolLogsList = diagnosticToolLogItems.Where(x => x?.Index >= 200);
                    // Notify entries, with Index 200 and up, are appended to the old list only for
                    // a signed-in user holding the fabricationengineer claim; other users never
                    // see them.
                    if (this.sessionData?.User != null)
                    {
                        if(this.sessionData.User.HasClaim(UserType.fabricationengineer))
                        {
                            this.AddToCollection(this.OldToolLogs, notifyToolLogsList);
                        }
                    }
                }
            }
            else
            {
                // A reply without entries empties the lists as well.
                this.NewToolLogs = new ObservableCollection<ToolLog>();
                this.OldToolLogs = new ObservableCollection<ToolLog>();
            }
			
            // An empty or unparseable HIP timestamp leaves the previous inspection date in place;
            // parsing uses the current culture.
            if (DateTime.TryParse(rescueToolErrorLogsData?.HipTimestamp, out var takenDate))
            {
                LastHIPInspectionDate = takenDate;
            }

            // Returns the mapped log entries regardless of how they were split, so every index
            // range is passed on for saving.
            return diagnosticLogs;
        }

        private void AddToCollection(ObservableCollection<ToolLog> observableCollection, IEnumerable<ToolLog> toolLogsToAdd)
        {
            // The adds run on the UI dispatcher because the collection is bound to the view.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var notifyToolLog in toolLogsToAdd)
                {
                    observableCollection.Add(notifyToolLog);
                }
            });
        }

        #endregion

		
		private void SaveDiagnosticToolLogs(List<DiagnosticToolLog> diagnosticLogs)
        {
            // Nothing is stored unless the reply carries both a non-blank article number and a
            // non-blank serial number; the list is then passed with both to the data service.
            if (!string.IsNullOrWhiteSpace(rescueToolErrorLogsData?.ArticleNumber))
            {
                if (!string.IsNullOrWhiteSpace(rescueToolErrorLogsData?.SerialNumber))
                {
					diagnosticDataService.SaveIfNotExistList(diagnosticLogs, rescueToolErrorLogsData.ArticleNumber, rescueToolErrorLogsData.SerialNumber);
				}
            }
        }

        #region Commands

        /// <summary>
        /// Invoked every time the view is loaded
        /// <para>Used to refresh the data</para>
        /// </summary>
        public ICommand PageLoadedCommand { get; set; }
        private void PageLoaded()
        {
            // Interval 0 with one iteration asks for a single immediate reply on messageToken, so
            // the lists refresh whenever the view opens, apart from any periodic subscription.
            rescueToolService.Subscribe<RescueToolErrorLogsData>(interval: 0, token: messageToken, iterations: 1);
            // The flag is set after the request, so a presence change arriving later starts
            // periodic polling at once.
            viewIsLoaded = true;
        }

        /// <summary>
        /// Invoked every time the view is unloaded
        /// </summary>
        public ICommand PageUnloadedCommand { get; set; }
        private void PageUnloaded()
        {
            // Only the flag changes; any periodic subscription keeps running while the view is
            // hidden.
            viewIsLoaded = false;
        }


        #endregion

        #region Test values
        private void TestValues()
        {
            Random r = new Random();
            List<ErrorLogDataStruct> TestValues = new List<ErrorLogDataStruct>();
            // Loop over all errors for testing
            var i = 0;
            // Builds one entry per ToolErrorType value, with Status set to that value's position
            // in the enumeration (0, 1, 2 and so on), then runs the entries through the same
            // display path as a real reply.
            foreach (ToolErrorType status in Enum.GetValues(typeof(ToolErrorType)))
            {
                ErrorLogDataStruct T = new ErrorLogDataStruct();
                T.Status = (ushort)i;
                TestValues.Add(T);
                ++i;
            }

            // Replaces the stored reply; no HIP timestamp is set, so the inspection date is left
            // unchanged.
            rescueToolErrorLogsData = new RescueToolErrorLogsData { Errors = TestValues.ToArray() };

            // Process the logs
            var diagnosticLogs = VisualizeErrorLogsData();
        }

        #endregion

    }
}
