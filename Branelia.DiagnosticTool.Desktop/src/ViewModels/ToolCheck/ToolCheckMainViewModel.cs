/*
 * Runs one tool check through its inspections. On page load it takes the configuration passed by
 * navigation, registers for messenger messages and asks the rescue tool for its error log. It then
 * starts the first inspection of the first section. Each DiagnosticFinishedMessage moves to the
 * inspection with the next higher RowIndex. When no inspection is left, the results are rated and
 * saved, and the finalise view is shown. Snapshots and error logs arrive through messages at any
 * time and are kept on the shared Configuration, which the rating step reads; an abort or the
 * Return command resets the view state.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using AutoMapper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.Messages.HIP;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Desktop.Views;
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.Messages;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.HIP.HDQModels;
using Branelia.DiagnosticTool.HIP.Messages;
using Serilog;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck
{
    public class ToolCheckMainViewModel : ViewModelBase
    {
        private readonly IFrameNavigationService _frameNavigationService;
        private readonly IMapper _mapper;
        private readonly RescueToolService _rescueToolService;
        private readonly ToolCheckService _toolCheckService;
        /// <summary>
        /// Token for this instance. It is used for the ToolDataMessage registration and passed with
        /// the error-log subscription, so only ToolDataMessage sends carrying this token reach
        /// HandleToolResponses.
        /// </summary>
        private readonly Guid messageToken = Guid.NewGuid();
        private ToolCheckSectionObservable activeSection;
        private bool inspectionPassedWithErrors;
        private bool inspectionPassed;
        private ToolCheckConfigurationObservable configuration;
        private ToolCheckDiagnosticInspectionObservable activeToolCheckDiagnostic;
        private string frameSource;
        private bool isToolCheckFinalise;
        private bool isInspectionVisible;

        public ToolCheckMainViewModel(IFrameNavigationService frameNavigationService, IMapper mapper,
            RescueToolService rescueToolService, ToolCheckService toolCheckService)
        {
            _frameNavigationService = frameNavigationService;
            _mapper = mapper;
            _rescueToolService = rescueToolService;
            _toolCheckService = toolCheckService;

            PageLoadedCommand = new RelayCommand(Initialize);
            PageUnloadedCommand = new RelayCommand(PageUnloaded);
            ReturnCommand = new RelayCommand(Return);
            // The frame starts on the diagnostic page, and Return and the first advance set it
            // back to that page.
            FrameSource = PageSourceProvider.GetName<ToolCheckDiagnosticPage>();
        }

        public ToolCheckSectionObservable ActiveSection
        {
            get => activeSection;
            set
            {
                // ActiveInspections is derived from the section, so bound views are told that both
                // changed.
                activeSection = value;
                RaisePropertyChanged(nameof(ActiveSection));
                RaisePropertyChanged(nameof(ActiveInspections));
            }
        }

        public bool InspectionPassedWithErrors
        {
            get => inspectionPassedWithErrors;
            set
            {
                // InspectionFailed depends on both rating flags, so its change is raised here as
                // well as in InspectionPassed.
                inspectionPassedWithErrors = value;
                RaisePropertyChanged(nameof(InspectionPassedWithErrors));
                RaisePropertyChanged(nameof(InspectionFailed));
            }
        }

        public bool InspectionPassed
        {
            get => inspectionPassed;
            set
            {
                inspectionPassed = value;
                RaisePropertyChanged(nameof(InspectionPassed));
                RaisePropertyChanged(nameof(InspectionFailed));
            }
        }

        /// <summary>
        /// Example: after Initialize or Return both flags are false, so this reads true until
        /// LoadAndSaveResults sets one of them.
        /// </summary>
        public bool InspectionFailed => !InspectionPassed && !InspectionPassedWithErrors;

        public ObservableCollection<ToolCheckInspectionObservable> ActiveInspections
        {
            get
            {
                // Yields null when no section is active or the active section is not a main
                // section, such as the finalise section.
                if (!(ActiveSection is ToolCheckMainSectionObservable mainSection)) return null;
                return mainSection.Inspections;
            }
        }

        public ToolCheckConfigurationObservable Configuration
        {
            get => configuration;
            set
            {
                configuration = value;
                RaisePropertyChanged(nameof(Configuration));
            }
        }

        public ToolCheckDiagnosticInspectionObservable ActiveToolCheckDiagnostic
        {
            get => activeToolCheckDiagnostic;
            set
            {
                activeToolCheckDiagnostic = value;
                RaisePropertyChanged(nameof(ActiveToolCheckDiagnostic));
            }
        }

        public string FrameSource
        {
            get => frameSource;
            set
            {
                frameSource = value;
                RaisePropertyChanged(nameof(FrameSource));
            }
        }

        public bool IsToolCheckFinalise
        {
            get => isToolCheckFinalise;
            set
            {
                isToolCheckFinalise = value;
                RaisePropertyChanged(nameof(IsToolCheckFinalise));
            }
        }

        public bool IsInspectionVisible
        {
            get => isInspectionVisible;
            set
            {
                isInspectionVisible = value;
                RaisePropertyChanged(nameof(IsInspectionVisible));
            }
        }

        /// <summary>
        /// Runs on every page load, so the registrations repeat if the page loads again; the
        /// finalise section is appended only once.
        /// </summary>
        private void Initialize()
        {
            MessengerInstance.Register<DiagnosticFinishedMessage>(this,
                message => { NavigateToNextDiagnostic(); });
            MessengerInstance.Register<ToolPresenceChangedMessage>(this, HandleToolPresenceChanged);
            // Because of the token, only ToolDataMessage sends carrying messageToken are delivered
            // to this handler.
            MessengerInstance.Register<ToolDataMessage>(this, messageToken
                , HandleToolResponses);
            MessengerInstance.Register<DiagnosticSnapShotsMessage>(this, HandleSnapShots);
            MessengerInstance.Register<DiagnosticAbortMessage>(this, HandleAbort);

            IsToolCheckFinalise = false;

            // The navigation parameter must be a ToolCheckConfigurationObservable, because the
            // direct cast throws on any other type.
            Configuration = (ToolCheckConfigurationObservable)_frameNavigationService.Parameter;

            // Requests the rescue tool's error logs under messageToken. HandleToolResponses stores
            // the reply on Configuration, where LoadAndSaveResults reads it.
            _rescueToolService.Subscribe<RescueToolErrorLogsData>(0, messageToken, 1);

            if (!Configuration.ToolCheckSections.OfType<ToolCheckFinaliseSectionObservable>().Any())
                Configuration.ToolCheckSections.Add(new ToolCheckFinaliseSectionObservable());
            // Stamps the check with the time the page loaded, not the time it was saved.
            Configuration.ValidateDate = DateTime.Now;

            // This blocks the calling thread for half a second before the first inspection starts.
            Thread.Sleep(500);
            NavigateToSection(Configuration.ToolCheckSections.FirstOrDefault());
            // ActiveToolCheckDiagnostic is null on a fresh start or after Return, so this picks
            // the active section's first inspection and starts it.
            NavigateToNextDiagnostic();
            IsInspectionVisible = true;
            // Clears the rating of any earlier run, so the view shows no pass until this run is
            // rated.
            InspectionPassed = false;
            InspectionPassedWithErrors = false;
        }

        private void PageUnloaded()
        {
            // Unregister without a token also removes the token-bound ToolDataMessage registration
            // made in Initialize.
            MessengerInstance.Unregister<DiagnosticFinishedMessage>(this);
            MessengerInstance.Unregister<ToolPresenceChangedMessage>(this);
            MessengerInstance.Unregister<ToolDataMessage>(this);
            MessengerInstance.Unregister<DiagnosticSnapShotsMessage>(this);
        }

        private void HandleSnapShots(DiagnosticSnapShotsMessage message)
        {
            // Tags each snapshot with the section and inspection active when the message arrives,
            // so both must already be set.
            message.SnapShots.ForEach(x =>
            {
                x.SectionReference = ActiveSection.Reference;
                x.InspectionReference = ActiveToolCheckDiagnostic.Reference;
            });
            // Replaces the stored list instead of appending to it, so only the snapshots from the
            // latest message are saved.
            Configuration.SnapShots = message.SnapShots;
        }

        /// <summary>
        /// Re-requests the error log when the rescue tool reconnects during a running check,
        /// since a reply from the first request may have been missed.
        /// </summary>
        private void HandleToolPresenceChanged(ToolPresenceChangedMessage message)
        {
            // Configuration is null until the first page load, so a reconnect before then sends no
            // request.
            if (message.ToolName == HCPToolConstants.ToolName)
                if (message.IsPresent)
                    if (Configuration != null)
                        _rescueToolService.Subscribe<RescueToolErrorLogsData>(0, messageToken, 1);
        }

        /// <summary>
        /// Only the rescue tool's error-log reply for this token is used; the result overwrites
        /// any earlier log list.
        /// </summary>
        private void HandleToolResponses(ToolDataMessage message)
        {
            // The reply type is matched by its class name. The replies that pass are mapped to
            // DiagnosticToolLog entries and replace any earlier list.
            if (message.ToolName == HCPToolConstants.ToolName)
                if (message.Data != null)
                    if (message.Data.GetType().Name == "RescueToolErrorLogsData")
                        if (Configuration != null)
                        {
                            var errorLogs = message.Data as RescueToolErrorLogsData;
                            Configuration.DiagnosticToolLogs = _mapper
                                .Map<ErrorLogDataStruct[], System.Collections.Generic.List<DiagnosticToolLog>>(
                                    errorLogs?.Errors);
                        }
        }

        private void NavigateToSection(ToolCheckSectionObservable section)
        {
            ActiveSection = section as ToolCheckMainSectionObservable;
        }

        private void NavigateToNextDiagnostic()
        {
            ToolCheckInspectionObservable nextDiagnostic;
            if (ActiveToolCheckDiagnostic == null)
            {
                // The first inspection is taken in collection order. Later steps go by RowIndex,
                // so inspections are expected to be in ascending RowIndex order.
                nextDiagnostic = ActiveInspections.FirstOrDefault();
                FrameSource = PageSourceProvider.GetName<ToolCheckDiagnosticPage>();
            }
            else
            {
                // Example: the current RowIndex is 2 and the rows are 1, 2, 3, so the result is
                // row 3; from row 3 the result is null, which leads to finalising.
                nextDiagnostic =
                    ActiveInspections.FirstOrDefault(x => x.RowIndex > ActiveToolCheckDiagnostic.RowIndex);
            }

            if (nextDiagnostic != null)
            {
                // The direct cast throws if an inspection is not a
                // ToolCheckDiagnosticInspectionObservable.
                ActiveToolCheckDiagnostic = (ToolCheckDiagnosticInspectionObservable)nextDiagnostic;
                // This inspection stays active until the next DiagnosticFinishedMessage calls this
                // method again.
                ActiveToolCheckDiagnostic.Start();
            }
            else
            {
                // A check whose rating or saving failed has gone back through Return and is not
                // shown as finalised.
                if (!LoadAndSaveResults()) return;
                ActiveToolCheckDiagnostic = null;
                // The setter runs through the application dispatcher, which executes it on the UI
                // thread.
                Application.Current.Dispatcher.Invoke(() => { IsToolCheckFinalise = true; });
            }
        }

        /// <summary>
        /// Status stays Failed unless every inspection passed; a null Passed counts as failed.
        /// Returns false when rating or saving failed and the check went back through Return.
        /// </summary>
        private bool LoadAndSaveResults()
        {
            try
            {
                // Stays Failed unless the checks below upgrade it.
                var status = ToolCheckStatus.Failed;

                // Only main sections are counted, so the finalise section is ignored. All() is
                // true on an empty set, so a section with no inspections counts as passed.
                if (Configuration.ToolCheckSections
                    .Where(x => x is ToolCheckMainSectionObservable).All(s =>
                        ((ToolCheckMainSectionObservable)s).Inspections.All(i => i.Passed.GetValueOrDefault())))
                {
                    // When no error log has arrived, InspectionPassedWithErrors keeps its current
                    // value, which Initialize set to false.
                    if (Configuration.DiagnosticToolLogs != null)
                        InspectionPassedWithErrors = Configuration.DiagnosticToolLogs.Any(x =>
                                                         x.Status == ToolErrorType.TI_FOC_Error
                                                         || x.Status == ToolErrorType.Driver_IC_Error
                                                         || x.Status == ToolErrorType.Overtemperature_Error
                                                         || x.Status == ToolErrorType.Pressure_Sensor_Error
                                                         || x.Status == ToolErrorType.Config_Error
                                                         || x.Status == ToolErrorType.Pressure_Limiter_Error);
                    // Any log entry with one of the listed error types turns a pass into
                    // PassedWithErrors; log entries of other types do not affect the result.
                    if (InspectionPassedWithErrors)
                    {
                        InspectionPassed = false;
                        status = ToolCheckStatus.PassedWithErrors;
                    }
                    else
                    {
                        InspectionPassed = true;
                        status = ToolCheckStatus.Passed;
                    }
                }
                else
                {
                    // InspectionPassedWithErrors is left as it was, which after Initialize is
                    // false, so InspectionFailed reads true.
                    InspectionPassed = false;
                }

                // An entry is stored only when at least one snapshot was received. Without
                // snapshots nothing is saved, but the method still returns true.
                if (Configuration.SnapShots != null)
                    if (Configuration.SnapShots.Any())
                    {
                        // The status computed above overrides whatever the mapping put on the
                        // entry.
                        var configurationEntry = _mapper.Map<ToolCheckEntry>(Configuration);
                        configurationEntry.Status = status;
                        _toolCheckService.AddToolCheck(configurationEntry);
                    }
                return true;
            }
            catch (Exception e)
            {
                // Any exception during rating, mapping or saving ends up here, is logged, and the
                // view state is reset.
                Log.Logger.Error(e, "Saving toolcheck in database failed");
                Return();
                return false;
            }
        }

        /// <summary>
        /// Resets view state; navigation to the dashboard happens only from the dashboard or the
        /// tool check's main page.
        /// </summary>
        private void Return()
        {
            // The frame and the active inspection are reset first, so a later
            // NavigateToNextDiagnostic starts again from the first inspection.
            FrameSource = PageSourceProvider.GetName<ToolCheckDiagnosticPage>();
            ActiveToolCheckDiagnostic = null;
            if (_frameNavigationService.CurrentPageKey == PageSourceProvider.GetName<DashboardPage>()
                || _frameNavigationService.CurrentPageKey == PageSourceProvider.GetName<ToolCheckMainPage>())
                _frameNavigationService.NavigateTo(PageSourceProvider.GetName<DashboardPage>());

            IsToolCheckFinalise = false;
            IsInspectionVisible = false;
            InspectionPassed = false;
            InspectionPassedWithErrors = false;
        }

        private void HandleAbort(DiagnosticAbortMessage diagnosticAbortMessage)
        {
            // An abort is handled exactly like the Return command.
            Return();
        }

        public ICommand PageLoadedCommand { get; set; }
        public ICommand PageUnloadedCommand { get; set; }
        public ICommand ReturnCommand { get; set; }
    }
}
