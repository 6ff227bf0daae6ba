/*
 * Drives an inspection workflow that steps through the sections of a configuration received as a
 * navigation parameter and ends in a finalise section that it appends itself. Page load registers
 * messenger handlers and stamps engineer and date data on the configuration; page unload removes
 * those handlers, so the two must run in pairs. Answered questions recompute which sections can be
 * opened, and diagnostic messages open an overlay frame and collect snapshots and timings. A
 * connected tool is queried for its identity, which gates continuing. Finalise maps the
 * configuration to a result, writes a timestamp to the tool, exports a PDF and stores the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AutoMapper;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.Messages.HIP;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Desktop.Views;
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.Messages;
using Branelia.DiagnosticTool.HDQ.ToolCommands;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.HIP;
using Branelia.DiagnosticTool.HIP.HDQModels;
using Branelia.DiagnosticTool.HIP.HIPModels;
using Branelia.DiagnosticTool.HIP.Messages;
using Branelia.DiagnosticTool.HIP.Model;
using WPFSharp.Globalizer;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Serilog;
using System.Diagnostics;
using System.Collections.ObjectModel;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.HIP
{
    public class HIPMainViewModel : ViewModelBase
    {
        private readonly IFrameNavigationService frameNavigationService;
        private readonly IMapper mapper;
        private readonly HIPService hipService;
        private readonly PdfService pdfService;
        private readonly RescueToolService rescueToolService;
        private readonly SessionData sessionData;

        /// <summary>
        /// HandleToolResponses is registered under this per-instance token, so the messenger passes
        /// it only ToolDataMessages sent with the same token; the token is also passed to
        /// rescueToolService.Subscribe when the tool appears.
        /// </summary>
        private readonly Guid messageToken = Guid.NewGuid();


        #region Constructor and initialization

        /// <summary>
        /// Only stores services and wires commands; no messenger handlers exist until PageLoaded
        /// runs, and Configuration stays null until then.
        /// </summary>
        public HIPMainViewModel(IFrameNavigationService frameNavigationService, IMapper mapper, HIPService hipService, PdfService pdfService, RescueToolService rescueToolService, SessionData sessionData)
        {
            this.frameNavigationService = frameNavigationService;
            this.mapper = mapper;
            this.hipService = hipService;
            this.pdfService = pdfService;
            this.rescueToolService = rescueToolService;
            this.sessionData = sessionData;

            // The outer frame starts on the inspections page, and the overlay frame is preset to
            // the diagnostic page while HIPInspectionVisibility keeps it collapsed.
            FrameSource = PageSourceProvider.GetName<HIPInspectionsPage>();
            HIPInspectionFrameSource = PageSourceProvider.GetName<HIPDiagnosticPage>();

            PageLoadedCommand = new RelayCommand(PageLoaded);
            PageUnloadedCommand = new RelayCommand(PageUnloaded);
            CommandSelectAllHIP = new RelayCommand(PassAllInspections);
            CommandNavigateNextSection = new RelayCommand(TryToNavigateToNextSection);
            // Finalise runs on a thread-pool thread and its task is discarded, so failures are
            // only seen through the catch blocks in Finalise, and the blocking waits in the tool
            // helpers do not stall the UI thread.
            CommandFinalise = new RelayCommand(() => Task.Run(Finalise));
            CommandOpenPdf = new RelayCommand(OpenPdf);
        }

        #endregion

        #region Properties

        public ICommand CommandOpenPdf { get; set; }
        private string _finaliseErrorText;
        public string FinaliseErrorText
        {
            get => _finaliseErrorText;
            set
            {
                _finaliseErrorText = value;
                RaisePropertyChanged(nameof(FinaliseErrorText));
            }
        }
        public Visibility visibilityError;
        /// <summary>
        /// Set to Visible together with FinaliseErrorText when finalising fails, and collapsed
        /// again after a later successful run.
        /// </summary>
        public Visibility VisibilityError
        {
            get => visibilityError;
            set
            {
                visibilityError = value;
                RaisePropertyChanged(nameof(VisibilityError));
            }
        }

        /// <summary>
        /// Holds the path returned by the PDF export; while it is empty, OpenPdf does nothing.
        /// </summary>
        private string lastSavedPdf = string.Empty;

        private bool isAllowedToContinue = true;
        public bool IsAllowedToContinue
        {
            get => isAllowedToContinue;
            set
            {
                isAllowedToContinue = value;
                RaisePropertyChanged(nameof(IsAllowedToContinue));
                // IsAllowedToContinueVisibility is derived from this flag and has no setter, so
                // its change must be raised here by hand.
                RaisePropertyChanged(nameof(IsAllowedToContinueVisibility));
            }
        }

        /// <summary>
        /// Inverted on purpose: the warning is Visible only while the connected tool does not match
        /// the configuration.
        /// </summary>
        public Visibility IsAllowedToContinueVisibility
        {
            get
            {
                if (!IsAllowedToContinue)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Null when the resource key is not found, because of the null-conditional call.
        /// </summary>
        public string IsAllowedToContinueText => GlobalizedApplication.Instance.GetResource("HIP_TOOL_OR_KIT_NOT_ALLOWED")?.ToString();


        private string frameSource;
        public string FrameSource
        {
            get => frameSource;
            set
            {
                frameSource = value;
                RaisePropertyChanged(nameof(FrameSource));
            }
        }

        private string hIPInspectionFrameSource;
        public string HIPInspectionFrameSource
        {
            get => hIPInspectionFrameSource;
            set
            {
                hIPInspectionFrameSource = value;
                RaisePropertyChanged(nameof(HIPInspectionFrameSource));
            }
        }

        private Visibility hIPInspectionVisibility = Visibility.Collapsed;
        public Visibility HIPInspectionVisibility
        {
            get => hIPInspectionVisibility;
            set
            {
                hIPInspectionVisibility = value;
                RaisePropertyChanged(nameof(HIPInspectionVisibility));
            }
        }

        private HIPConfigurationObservable configuration;

        public HIPConfigurationObservable Configuration
        {
            get => configuration;
            set
            {
                configuration = value;
                RaisePropertyChanged(nameof(Configuration));
            }
        }

        private HIPSectionObservable activeSection;
        public HIPSectionObservable ActiveSection
        {
            get => activeSection;
            set
            {
                activeSection = value;
                RaisePropertyChanged(nameof(ActiveSection));
                // ActiveInspections is computed from ActiveSection, so bindings to it are
                // refreshed here.
                RaisePropertyChanged(nameof(ActiveInspections));
            }
        }

        /// <summary>
        /// Null for any section that is not a main section, such as the appended finalise section;
        /// PassAllInspections checks for this.
        /// </summary>
        public ObservableCollection<HIPInspectionObservable> ActiveInspections => ActiveSection is HIPMainSectionObservable mainSection ? mainSection.Inspections : null;

        private HIPDiagnosticInspectionObservable activeHIPDiagnostic;
        public HIPDiagnosticInspectionObservable ActiveHIPDiagnostic
        {
            get => activeHIPDiagnostic;
            set
            {
                activeHIPDiagnostic = value;
                RaisePropertyChanged(nameof(ActiveHIPDiagnostic));
            }
        }

        private bool canNavigateToNextSection;
        public bool CanNavigateToNextSection
        {
            get => canNavigateToNextSection;
            set
            {
                canNavigateToNextSection = value;
                RaisePropertyChanged(nameof(CanNavigateToNextSection));
            }
        }


        /// <summary>
        /// finalised marks a stored result; finalising marks a run in progress and is set only
        /// under finaliseLock.
        /// </summary>
        private bool finalised;
        private bool finalising;
        private readonly object finaliseLock = new object();
        public bool Finalised
        {
            get => finalised;
            set
            {
                finalised = value;
                RaisePropertyChanged(nameof(Finalised));
            }
        }

        #endregion

        #region Commands

        public ICommand PageLoadedCommand { get; set; }
        public ICommand PageUnloadedCommand { get; set; }
        public ICommand CommandSelectAllHIP { get; set; }
        public ICommand CommandNavigateNextSection { get; set; }
        public ICommand CommandFinalise { get; set; }

        #endregion

        #region Command handlers

        private void PageLoaded()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Each page load adds these registrations; PageUnloaded removes the same message types
            // again.
            MessengerInstance.Register<ToolPresenceChangedMessage>(this, HandleToolPresenceChanged);
            MessengerInstance.Register<ToolDataMessage>(this, messageToken, HandleToolResponses);

            // A section object itself is used as the message, so sending a section requests
            // navigation to it.
            MessengerInstance.Register<HIPSectionObservable>(this, NavigateToSection);
            MessengerInstance.Register<QuestionAnsweredMessage>(this, message => { UpdateSectionSelectability(); });
            MessengerInstance.Register<DiagnosticStartedMessage>(this, message => { NavigateToDiagnostic(message.DiagnosticInspection); });
            MessengerInstance.Register<DiagnosticFinishedMessage>(this, message => { NavigateToInspections(); });
            MessengerInstance.Register<DiagnosticSnapShotsMessage>(this, HandleSnapShots);
            MessengerInstance.Register<DiagnosticPressureDataMessage>(this, HandlePressureSnapShots);
            MessengerInstance.Register<DiagnosticOpenAndCloseTimeMessage>(this, HandleOpenAndCloseTimes);


            // Resets state left from an earlier load of this page, so a new visit can finalise
            // again.
            IsAllowedToContinue = true;
            Finalised = false;

            // The cast throws when the parameter has another type; a null parameter makes the next
            // statement throw.
            Configuration = (HIPConfigurationObservable)frameNavigationService.Parameter;

            // Starts an empty list so HandlePressureSnapShots can AddRange even when the first
            // message is not marked as a new session. A page loaded again with the same
            // configuration keeps the snapshots it collected.
            Configuration.PressureSnapShots = Configuration.PressureSnapShots ?? new List<PressureSnapShot>();

            //voeg zelf de laatste sectie ook toe: Finaliseren
            // Added once, so a page loaded again with the same configuration shows no second one.
            if (!Configuration.Sections.OfType<HIPFinaliseSectionObservable>().Any())
                Configuration.Sections.Add(new HIPFinaliseSectionObservable());

            // Sections holds at least the finalise section here, so First does not throw; the
            // first section is always selectable and UpdateSectionSelectability never changes it.
            Configuration.Sections.First().IsSelectable = true;

            // AddMonths keeps the day of the month and clamps it to the last day of a shorter
            // month; with ExpirationAfterMonths at 12 the expiry is one year after validation.
            Configuration.ValidateDate = DateTime.Now;
            Configuration.ExpirationDate = DateTime.Now.AddMonths(Configuration.ExpirationAfterMonths);

            Configuration.EngineerUsername = sessionData.User.Username;
            Configuration.Engineer = sessionData.User.Name;
            Configuration.EngineerRelation = sessionData.User.EngineerRelation;
            Configuration.CompanyName = sessionData.User.CompanyName;
            Configuration.PartyId = sessionData.User.PartyId;

            // Sections before the one whose Reference matches EngineerStartReference become
            // selectable and their inspections are marked passed; the matching section is made
            // selectable and opened. Without a match, every section ends up selectable and passed
            // and no section is opened.
            if (sessionData.User.HasClaim(UserType.fabricationengineer))
            {
                foreach (var section in Configuration.Sections)
                {
                    if(section.Reference == Configuration.EngineerStartReference)
                    {
                        section.IsSelectable = true;
                        NavigateToSection(section);
                        return;
                    }

                    section.IsSelectable = true;

                    if (!(section is HIPMainSectionObservable mainSection))
                        continue;

                    mainSection.Inspections.ToList().ForEach(m =>
                    {
                        m.Passed = true;
                    });
                }
            }
            else
            {
                // Never null here, and the first section is selectable, so this opens the first
                // section.
                NavigateToSection(Configuration.Sections.FirstOrDefault());
            }
        }


        private void PageUnloaded()
        {
            // Mirrors the registrations in Initialize; a type left out would keep calling into
            // this view model after the page is gone.
            MessengerInstance.Unregister<ToolPresenceChangedMessage>(this);
            MessengerInstance.Unregister<ToolDataMessage>(this);
            MessengerInstance.Unregister<HIPSectionObservable>(this);
            MessengerInstance.Unregister<QuestionAnsweredMessage>(this);
            MessengerInstance.Unregister<DiagnosticStartedMessage>(this);
            MessengerInstance.Unregister<DiagnosticFinishedMessage>(this);
            MessengerInstance.Unregister<DiagnosticSnapShotsMessage>(this);
            MessengerInstance.Unregister<DiagnosticPressureDataMessage>(this);
            MessengerInstance.Unregister<DiagnosticOpenAndCloseTimeMessage>(this);

        }

        private void HandleSnapShots(DiagnosticSnapShotsMessage message)
        {
            // Tags each snapshot with the current section and diagnostic, so both must be set;
            // ActiveHIPDiagnostic comes from the preceding DiagnosticStartedMessage.
            message.SnapShots.ForEach(x =>
            {
                x.SectionReference = ActiveSection.Reference;
                x.InspectionReference = ActiveHIPDiagnostic.Reference;
            });

            // Replaces rather than appends, so only the latest batch of snapshots is kept.
            Configuration.SnapShots = message.SnapShots;
        }

        private void HandlePressureSnapShots(DiagnosticPressureDataMessage message)
        {
            // A new session replaces the list and other batches are appended: batches of 3 (new)
            // and 2 give 5 entries, and a following new batch of 4 leaves 4.
            if (message.IsNewSession)
            {
                Configuration.PressureSnapShots = message.PressureSnapShots;
            }
            else
            {
                Configuration.PressureSnapShots.AddRange(message.PressureSnapShots);
            }
        }

        private void HandleOpenAndCloseTimes(DiagnosticOpenAndCloseTimeMessage message)
        {
            var OpenAndCloseTimeModel = message.OpenAndCloseTimeModel;
            // The mapped record gets the article, revision and serial number and the sensor flag
            // from the configuration before it is handed to the service.
            OpenAndCloseTime openAndCloseTime = mapper.Map<OpenAndCloseTime>(OpenAndCloseTimeModel);
            openAndCloseTime.ArticleNumber = this.Configuration.ArticleNumber;
            openAndCloseTime.RevisionNumber = this.Configuration.RevisionNumber;
            openAndCloseTime.SerialNumber = Configuration.SerialNumber;
            openAndCloseTime.HasPressureSensor = this.Configuration.HasPressureSensor;
            this.hipService.AddOpenAndCloseTime(openAndCloseTime);
        }

        private void HandleToolPresenceChanged(ToolPresenceChangedMessage message)
        {
            // Only the presence of the tool named in Constants.ToolName, while a configuration is
            // loaded, starts a subscription for its characteristics.
            if (message.ToolName == Constants.ToolName)
            {
                if (message.IsPresent)
                {
                    if (Configuration != null)
                    {
                        rescueToolService.Subscribe<RescueToolCharacteristics>(0, messageToken, 1);
                    }
                }
            }
        }

        private void HandleToolResponses(ToolDataMessage message)
        {
            if (message.ToolName == Constants.ToolName)
            {
                if (message.Data != null)
                {
                    // Types are compared by short name only, and the as-cast below then yields the
                    // characteristics object.
                    if (message.Data.GetType().Name == typeof(RescueToolCharacteristics).Name)
                    {
                        if (Configuration != null)
                        {
                            var toolCharacteristics = message.Data as RescueToolCharacteristics;

                            // Each response re-evaluates the gate: any difference in article or
                            // serial number blocks continuing, and a later matching response
                            // allows it again.
                            if (Configuration.ArticleNumber != toolCharacteristics.ArticleNumber || Configuration.SerialNumber != toolCharacteristics.SerialNumber)
                            {
                                IsAllowedToContinue = false;
                            }
                            else
                            {
                                IsAllowedToContinue = true;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Each section after the first is selectable exactly when every inspection of the section
        /// before it has an answer, passed or failed; a section that follows a non-main section
        /// keeps its current value. With sections A, B and the finalise section, B opens once all
        /// of A is answered, and the finalise section once all of B is. A main section without
        /// inspections counts as answered, since All is true on an empty list. Clearing an answer
        /// makes the next section unselectable again.
        /// </summary>
        private void UpdateSectionSelectability()
        {
            for (int i = 0; i < Configuration.Sections.Count; i++)
            {
                if (i > 0)
                {
                    var currentSection = Configuration.Sections[i];
                    var previousSection = Configuration.Sections[i - 1] as HIPMainSectionObservable;

                    if (previousSection != null)
                    {
                         currentSection.IsSelectable = previousSection.Inspections.All(n => n.Passed != null);
                    }
                }
            }

            UpdateCanNavigateToNextSection();
        }

        private void UpdateCanNavigateToNextSection()
        {
            // Compares the active index with the furthest selectable index: with A and B
            // selectable and the finalise section not, this is true while A is active and false on
            // B. Max always has the first section to work on, as it stays selectable.
            CanNavigateToNextSection = ActiveSection != null &&
                                       Configuration.Sections.IndexOf(ActiveSection) <
                                       Configuration.Sections.Where(m => m.IsSelectable).Max(m => Configuration.Sections.IndexOf(m));
        }

        private void PassAllInspections()
        {
            if (ActiveInspections != null)
            {
                // Answering every inspection makes the next section selectable in the
                // recomputation below, so the following navigation can move on.
                ActiveInspections.ToList().ForEach(m => { m.Passed = true; });

                UpdateSectionSelectability();
                TryToNavigateToNextSection();
            }
        }

        private void TryToNavigateToNextSection()
        {
            if (ActiveSection != null)
            {
                // The next index may be past the end, which is checked below; if the next section
                // is not selectable, NavigateToSection ignores the call.
                var activeSectionIndex = Configuration.Sections.IndexOf(ActiveSection) + 1;
                if (Configuration.Sections.Count > activeSectionIndex)
                {
                    NavigateToSection(Configuration.Sections[activeSectionIndex]);
                }
            }
        }

        private void NavigateToSection(HIPSectionObservable section)
        {
            // Requests for sections that are not selectable are ignored and change no state.
            if (section.IsSelectable)
            {
                ActiveSection = section;

                UpdateCanNavigateToNextSection();

                Configuration.Sections.ToList().ForEach(m =>
                {
                    m.IsActive = m == section;
                    if (m is HIPMainSectionObservable main)
                    {
                        // Main sections before the target get an underline, so going back removes
                        // the underline from later sections.
                        main.ShowUnderlineColor = Configuration.Sections.IndexOf(m) < Configuration.Sections.IndexOf(section);
                    }
                });

                // The outer frame changes only when the page type changes, so moving between main
                // sections keeps the inspections page loaded.
                if (section is HIPFinaliseSectionObservable && FrameSource != PageSourceProvider.GetName<HIPFinalisePage>())
                {
                    NavigateToFinalise();
                }

                if (section is HIPMainSectionObservable && FrameSource != PageSourceProvider.GetName<HIPInspectionsPage>())
                {
                    NavigateToInspections();
                }
            }
        }

        private void NavigateToFinalise()
        {
            FrameSource = PageSourceProvider.GetName<HIPFinalisePage>();
        }

        private void NavigateToInspections()
        {
            // When the diagnostic overlay is open, closing it reveals the inspections page below,
            // which is how DiagnosticFinishedMessage returns; otherwise the outer frame is
            // switched.
            if(HIPInspectionVisibility == Visibility.Visible)
            {
                HIPInspectionVisibility = Visibility.Collapsed;
            }
            else
            {
                FrameSource = PageSourceProvider.GetName<HIPInspectionsPage>();
            }
        }

        private void NavigateToDiagnostic(HIPDiagnosticInspectionObservable diagnosticInspection)
        {
            HIPInspectionFrameSource = PageSourceProvider.GetName<HIPDiagnosticPage>();
            // HandleSnapShots reads this diagnostic's Reference for the snapshots that follow.
            ActiveHIPDiagnostic = diagnosticInspection;
            HIPInspectionVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Guarded by Finalised so a successful result is stored only once. A second click while
        /// the first run is still in progress returns, as finalising is checked and set under a
        /// lock before the run.
        /// </summary>
        private async Task Finalise()
        {
            lock (finaliseLock)
            {
                if (Finalised || finalising)
                    return;
                finalising = true;
            }

            try
            {
                // Maps the current configuration, including the collected snapshots and the
                // engineer and date fields set in Initialize.
                var result = mapper.Map<HIPResult>(Configuration);

                // Done first: if writing the timestamp to the tool throws, no PDF is exported and
                // nothing is stored.
                WriteHIPDate(result.ValidateDate);

                if(sessionData?.User != null)
                {
                    if (sessionData.User.HasClaim(UserType.fabricationengineer))
                    {
                        result.IsBraneliaPrivate = true;
                        ResetErrorLog();
                    }
                }

                // True only if every inspection passed; a result with no inspections counts as
                // passed.
                result.Passed = result.Inspections.All(x => x.Passed);

                // The path is kept even if storing fails afterwards, so the exported PDF can still
                // be opened.
                lastSavedPdf = pdfService.ExportToPdfAndSetResult(result);

                await hipService.AddHIP(result);

                // Set only after storing succeeds, so any failure above leaves Finalise open for
                // another try.
                Finalised = true;

                if (this.VisibilityError == Visibility.Visible)
                {
                    this.VisibilityError = Visibility.Collapsed;
                }
            }
            catch (System.IO.IOException)
            {
                this.FinaliseErrorText = GlobalizedApplication.Instance.GetResource("HIP_ERROR_PDF_CLOSE_FILE")?.ToString();
                this.VisibilityError = Visibility.Visible;
                //Show that its not allowed to export while file is in use.
            }
            catch (Exception ex)
            {
                // Logged with the exception, while the user sees only the localized message.
                this.FinaliseErrorText = GlobalizedApplication.Instance.GetResource("HIP_ERROR_SAVING")?.ToString();
                this.VisibilityError = Visibility.Visible;
                Log.Logger.Error(ex, "Error saving HIP");
                //Any other errors. Should not happen.
            }
            finally
            {
                // Cleared on every path, so a failed run can be retried; after a successful run
                // Finalised blocks further runs.
                finalising = false;
            }
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Converts the date to UTC for the tool command. The tool worker is paused and polled
        /// every 30 ms until it reports paused, so the command does not overlap its work, and
        /// Resume runs in finally even if sending throws.
        /// </summary>
        private void WriteHIPDate(DateTimeOffset ValidateDate)
        {
            var toolCommand = new SetTimestampOfHIPCommand(ValidateDate.UtcDateTime);
            rescueToolService.Pause();
            while (!rescueToolService.IsWorkerPaused)
            {
                System.Threading.Thread.Sleep(30);
            }
            try
            {
                var result2 = rescueToolService.SendCommand(toolCommand);
            }
            finally
            {
                rescueToolService.Resume();
            }
        }

        /// <summary>
        /// Uses the same pause, wait and resume pattern as WriteHIPDate, here only for accounts
        /// with the fabrication engineer claim.
        /// </summary>
        private void ResetErrorLog()
        {
            var toolCommand = new ResetErrorLogCommand();
            rescueToolService.Pause();
            while (!rescueToolService.IsWorkerPaused)
            {
                System.Threading.Thread.Sleep(30);
            }
            try
            {
                rescueToolService.SendCommand(toolCommand);
            }
            finally
            {
                rescueToolService.Resume();
            }
        }

        private void OpenPdf()
        {
            // Nothing happens before the first export has produced a path.
            if (!string.IsNullOrWhiteSpace(lastSavedPdf))
            {
                var process = Process.Start(lastSavedPdf);
            }
        }
        #endregion
    }
}
