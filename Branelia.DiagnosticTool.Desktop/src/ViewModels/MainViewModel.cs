/*
 * Main-window view model that prepares the session and the navigation bar. The constructor loads
 * global settings and the current user into the shared SessionData, picks the UI language, and
 * shows the navigation buttons that fit the user's role. It then builds the navigation commands,
 * subscribes to login and tool-presence messages, and starts a delayed background check for a
 * newer setup version. Later login messages run SetUserViews again, so button visibility follows
 * whoever is logged in. Tool-presence messages update the connection flags and copy the HDQ state
 * into SessionData for other view models to read.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.Messages;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Desktop.Views;
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.Messages;
using Telerik.Windows.Controls;
using WPFSharp.Globalizer;
using Serilog;

namespace Branelia.DiagnosticTool.Desktop.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        #region Private members
        private readonly Guid messageToken = Guid.NewGuid();
        /// <summary>
        /// Comes from the LatestVersionDownload app setting and is passed unchanged to
        /// Process.Start when CommandDownload runs.
        /// </summary>
        private readonly string LatestVersionToDownload;
        private string frameSource;
        private const string DefaultLanguage = "en-US";
        private bool isBatteryChecked;
        private bool isSettingsChecked;
        private bool batteryConnected, toolConnected;
        /// <summary>
        /// If the last login is more than 7 days old, InitializeSettings switches to the default
        /// user. For example, 7.5 days falls back to the default user, while exactly 7.0 days keeps
        /// the stored user.
        /// </summary>
        private const int DaysAllowedWithoutLogin = 7;
        private SolidColorBrush batteryColor = new SolidColorBrush(Colors.White);

        // Dependency injection
        private readonly IFrameNavigationService navigationService;
        private readonly UserService userService;
        private readonly SessionData sessionData;
        private readonly SettingsService settingsService;
        private readonly ApiService apiService;
        private readonly RescueToolService rescueToolService;
        /// <summary>
        /// All six visibility fields start collapsed, and only SetUserViews makes any of them
        /// visible.
        /// </summary>
        private Visibility batteryVisibility = Visibility.Collapsed;
        private Visibility dashboardVisibility = Visibility.Collapsed;
        private Visibility logVisibility = Visibility.Collapsed;
        private Visibility configurationVisibility = Visibility.Collapsed;
        private Visibility toolCheckVisibility = Visibility.Collapsed;
        private Visibility hipVisibility = Visibility.Collapsed;
        #endregion Private members

        public MainViewModel(IFrameNavigationService navigationService, UserService userService, SessionData sessionData, SettingsService settingsService, ApiService apiService, RescueToolService rescueToolService)
        {
            this.navigationService = navigationService;
            this.userService = userService;
            this.sessionData = sessionData;
            this.settingsService = settingsService;
            this.apiService = apiService;
            this.rescueToolService = rescueToolService;
            LatestVersionToDownload = ConfigurationManager.AppSettings["LatestVersionDownload"];

            // Order matters: InitializeSettings loads GlobalSettings and User into sessionData,
            // which ConfigurePreferredLanguage and SetUserViews both read without null checks.
            InitializeSettings();
            ConfigurePreferredLanguage();
            SetUserViews(new LoginMessage());

            // Each navigation command hands the page name from PageSourceProvider to the
            // navigation service. The second argument is the MvvmLight keepTargetAlive flag, so
            // the command holds its target weakly.
            BatteryCommand = new RelayCommand(() => { this.navigationService.NavigateTo(PageSourceProvider.GetName<BatteryPage>()); }, false);
            DashboardCommand = new RelayCommand(() => { this.navigationService.NavigateTo(PageSourceProvider.GetName<DashboardPage>()); }, false);
            LogCommand = new RelayCommand(() => { this.navigationService.NavigateTo(PageSourceProvider.GetName<LogPage>()); }, false);
            ConfigurationCommand = new RelayCommand(() => { this.navigationService.NavigateTo(PageSourceProvider.GetName<ConfigurationPage>()); }, false);
            LogoCommand = new RelayCommand(() => { DumpSubscriptions();});
            ToolCheckCommand = new RelayCommand(() => { this.navigationService.NavigateTo(PageSourceProvider.GetName<ToolCheckStartInspectionPage>()); }, false);
            HIPCommand = new RelayCommand(() => { this.navigationService.NavigateTo(PageSourceProvider.GetName<HIPDefinitionSelectionPage>()); }, false);
            SettingsCommand = new RelayCommand(() => { this.navigationService.NavigateTo(PageSourceProvider.GetName<SettingsPage>()); }, false);
            CommandDownload = new RelayCommand(DownloadLastVersion, false);
            // Each login message runs SetUserViews again, so switching users changes which buttons
            // are shown. The false argument makes the messenger hold this recipient weakly.
            MessengerInstance.Register<LoginMessage>(this, SetUserViews, false);
            Messenger.Default.Register<ToolPresenceChangedMessage>(this, HandleToolPresenceChanged, false);

            // This call comes after the commands are built because the alert it may show later
            // uses CommandDownload.
            CheckForLatestSetupVersion();
        }

        #region Public properties

        /// <summary>
        /// Names the page the main frame shows first; InitializeSettings sets it to either the
        /// settings page or the battery page.
        /// </summary>
        public string FrameSource
        {
            get => frameSource;
            set
            {
                frameSource = value;
                RaisePropertyChanged(nameof(FrameSource));
            }
        }

        public bool IsBatteryChecked
        {
            get => isBatteryChecked;
            set
            {
                isBatteryChecked = value;
                RaisePropertyChanged(nameof(IsBatteryChecked));
            }
        }

        public bool IsSettingsChecked
        {
            get => isSettingsChecked;
            set
            {
                isSettingsChecked = value;
                RaisePropertyChanged(nameof(IsSettingsChecked));
            }
        }

        public SolidColorBrush BatteryColor
        {
            get => batteryColor;
            set
            {
                batteryColor = value;
                RaisePropertyChanged(nameof(BatteryColor));
            }
        }
        
        public Visibility BatteryVisibility
        {
            get => batteryVisibility;
            set
            {
                batteryVisibility = value; 
                RaisePropertyChanged(nameof(BatteryVisibility));
            }
        }

        public Visibility DashboardVisibility
        {
            get => dashboardVisibility;
            set
            {
                dashboardVisibility = value; 
                RaisePropertyChanged(nameof(DashboardVisibility));
            }
        }
        public Visibility LogVisibility
        {
            get => logVisibility;
            set
            {
                logVisibility = value; 
                RaisePropertyChanged(nameof(LogVisibility));
            }
        }

        public Visibility ConfigurationVisibility
        {
            get => configurationVisibility;
            set
            {
                configurationVisibility = value;
                RaisePropertyChanged(nameof(ConfigurationVisibility));
            }
        }

        public Visibility ToolCheckVisibility
        {
            get => toolCheckVisibility;
            set
            {
                toolCheckVisibility = value;
                RaisePropertyChanged(nameof(ToolCheckVisibility));
            }
        }

        public Visibility HIPVisibility
        {
            get => hipVisibility;
            set
            {
                hipVisibility = value;
                RaisePropertyChanged(nameof(HIPVisibility));
            }
        }

        /// <summary>
        /// Only HandleToolPresenceChanged sets this flag and ToolConnected.
        /// </summary>
        public bool BatteryConnected
        {
            get => batteryConnected;
            set
            {
                batteryConnected = value;
                RaisePropertyChanged(nameof(BatteryConnected));
            }
        }

        public bool ToolConnected
        {
            get => toolConnected;
            set
            {
                toolConnected = value;
                RaisePropertyChanged(nameof(ToolConnected));
            }
        }

        #endregion Public properties

        private void HandleToolResponses(ToolDataMessage message)
        {
            if (message.ToolName == ToolNames.IdCheck)
            {
                if (message.Data != null && message.Data.GetType().Name == "IIdCheck")
                {
                    var idCheck = message.Data;
                }
            }
        }

        private void DumpSubscriptions()
        {
        }

        #region Private Methods

        /// <summary>
        /// Runs on the thread pool and waits 35 seconds before doing anything. It then checks for a
        /// newer version only if SessionData reports a connection. The constructor does not wait
        /// for this task.
        /// </summary>
        private void CheckForLatestSetupVersion()
        {
            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(35));

                if (sessionData.ConnectionAvailable)
                {
                    Version currentVersion = Assembly.GetEntryAssembly().GetName().Version;
                    var latestVersion = await apiService.GetLatestVersionNumber();
                    var installedVersion = $"{currentVersion.Major}.{currentVersion.Minor}.{currentVersion.Build}";

                    // This is a plain string comparison, so any difference raises the alert, not
                    // only a higher number. For example, a server value of "2.4.0" against an
                    // installed "2.3.1" shows the alert, and so would "2.3.0".
                    if (!string.IsNullOrWhiteSpace(latestVersion) && latestVersion != installedVersion)
                    {
                        // Telerik alert controls are UI elements, so Invoke creates and shows them
                        // on the dispatcher thread rather than the pool thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            RadDesktopAlertManager alertManager = new RadDesktopAlertManager(AlertScreenPosition.BottomRight, 5);

                            var alertParameters = new DesktopAlertParameters
                            {
                                Header = GlobalizedApplication.Instance.GetResource("NewAvailableVersion")?.ToString()
                            };

                            // If a resource key is missing, the ?. operator yields null, and
                            // interpolation turns null into an empty string. The text then starts
                            // with a space followed by the version.
                            var updateText = GlobalizedApplication.Instance.GetResource("Update")?.ToString();

                            alertParameters.Content = $"{updateText} {latestVersion}";
                            alertParameters.Command = CommandDownload;
                            // The alert stays open until the user closes it, and clicking it runs
                            // CommandDownload.
                            alertParameters.CanAutoClose = false;

                            alertManager.ShowAlert(alertParameters, true);
                        });
                    }
                }
            }).ConfigureAwait(false);
        }

        private void DownloadLastVersion()
        {
            Process.Start(LatestVersionToDownload);
        }

        /// <summary>
        /// Loads GlobalSettings, then the last logged-in user, then picks the start page. Errors
        /// are logged and rethrown, so the constructor fails and the view model is not created.
        /// </summary>
        private void InitializeSettings()
        {
            try
            {
                sessionData.GlobalSettings = settingsService.GetGlobalSettings();
                sessionData.User = userService.GetUserIncludingSettings(sessionData.GlobalSettings.LastLoggedInUserId);
                
                if (!sessionData.IsDefaultUserLoggedIn)
                {
                    // TotalDays is fractional, so 7 days and 1 hour since the last login gives
                    // about 7.04, which is over the limit.
                    var days = (DateTime.UtcNow - sessionData.User.LastLoginDate).TotalDays;

                    if (days > DaysAllowedWithoutLogin)
                    {
                        sessionData.User = userService.GetUserIncludingSettings(sessionData.DefaultUserId);
                        // This changes GlobalSettings in memory only; this method does not save
                        // it.
                        sessionData.GlobalSettings.LastLoggedInUserId = sessionData.DefaultUserId;
                    }
                }

                // On first startup the settings page opens and the early return skips the battery
                // page. SetUserViews also keeps the battery button hidden for default-role users
                // in this case.
                if (sessionData.GlobalSettings.FirstTimeStartUp)
                {
                    IsSettingsChecked = true;
                    FrameSource = PageSourceProvider.GetName<SettingsPage>();
                    return;
                }

                IsBatteryChecked = true;
                FrameSource = PageSourceProvider.GetName<BatteryPage>();             
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Something went wrong while trying to initialize the settings.");
                throw;

            }
        }

        /// <summary>
        /// Picks the language in this order: the user's stored language, then an available language
        /// matching the OS culture, then en-US. Any exception, such as a null User or Settings,
        /// also ends in en-US.
        /// </summary>
        private void ConfigurePreferredLanguage()
        {
            try
            {
                var settings = sessionData.User.Settings;

                if (!string.IsNullOrWhiteSpace(settings.Language))
                {
                    GlobalizedApplication.Instance.GlobalizationManager.SwitchLanguage(sessionData.User.Settings.Language);
                    return;
                }
                
                // The match is a prefix test on the two-letter code: a current culture of de-AT
                // gives "de", which matches "de-DE". If several languages match, the order of
                // AvailableLanguages decides which is used.
                var validLanguage = AvailableLanguages.Instance.FirstOrDefault(x => x.StartsWith(CultureInfo.CurrentCulture.TwoLetterISOLanguageName));

                if (validLanguage != null)
                {
                    GlobalizedApplication.Instance.GlobalizationManager.SwitchLanguage(validLanguage);
                    return;
                }

                GlobalizedApplication.Instance.GlobalizationManager.SwitchLanguage(DefaultLanguage);
            }
            catch
            {
                GlobalizedApplication.Instance.GlobalizationManager.SwitchLanguage(DefaultLanguage);
            }
        }

        /// <summary>
        /// Every button is collapsed first, so a role switch never leaves the previous role's
        /// buttons visible. ToolCheck ends up collapsed for every role, because no case sets it to
        /// Visible.
        /// </summary>
        private void SetUserViews(LoginMessage loginMessage)
        {
            BatteryVisibility = Visibility.Collapsed;
            DashboardVisibility = Visibility.Collapsed;
            LogVisibility = Visibility.Collapsed;
            ConfigurationVisibility = Visibility.Collapsed;
            HIPVisibility = Visibility.Collapsed;
            ToolCheckVisibility = Visibility.Collapsed;

            // Roles are compared by enum name, so the stored role string must match the UserType
            // member name exactly.
            switch (sessionData.User.Role)
            {
                case nameof(UserType.qualitydepartment):
                    BatteryVisibility = Visibility.Visible;
                    DashboardVisibility = Visibility.Visible;
                    LogVisibility = Visibility.Visible;
                    ConfigurationVisibility = Visibility.Collapsed;
                    HIPVisibility = Visibility.Visible;
                    break;
                case nameof(UserType.serviceengineer):
                    BatteryVisibility = Visibility.Visible;
                    DashboardVisibility = Visibility.Visible;
                    LogVisibility = Visibility.Visible;
                    ConfigurationVisibility = Visibility.Collapsed;
                    ToolCheckVisibility = Visibility.Collapsed;
                    HIPVisibility = Visibility.Visible;
                    break;
                case nameof(UserType.fabricationengineer):
                    BatteryVisibility = Visibility.Visible;
                    DashboardVisibility = Visibility.Visible;
                    LogVisibility = Visibility.Visible;
                    ConfigurationVisibility = Visibility.Visible;
                    ToolCheckVisibility = Visibility.Collapsed;
                    HIPVisibility = Visibility.Visible;
                    break;
                case nameof(UserType.researchanddevelopment):
                    BatteryVisibility = Visibility.Visible;
                    DashboardVisibility = Visibility.Visible;
                    LogVisibility = Visibility.Visible;
                    ConfigurationVisibility = Visibility.Visible;
                    ToolCheckVisibility = Visibility.Collapsed;
                    HIPVisibility = Visibility.Visible;
                    break;
                // Any unlisted role, or a role string that does not match exactly, gets only the
                // battery button. On first startup that user gets no buttons at all.
                default:
                    if (!sessionData.GlobalSettings.FirstTimeStartUp)
                    {
                        BatteryVisibility = Visibility.Visible;
                    }

                    break;
            }

            // When the message asks for navigation, the frame goes to the battery page. The
            // checked state then moves from settings to battery so the highlighted button matches
            // the page.
            if (loginMessage.HandleNavigation)
            {
                navigationService.NavigateTo(PageSourceProvider.GetName<BatteryPage>());
                IsBatteryChecked = true;
                IsSettingsChecked = false;
            }
        }

        /// <summary>
        /// Plugged sets only the battery flag. UnPlugged clears both flags when IsPresent is false
        /// and does nothing when it is true. IdCheck sets ToolConnected and copies the value into
        /// SessionData.IsHDQConnected. Any other tool name is ignored.
        /// </summary>
        private void HandleToolPresenceChanged(ToolPresenceChangedMessage message)
        {
            switch (message.ToolName)
            {
                case ToolNames.RescueToolPlugged:
                    BatteryConnected = message.IsPresent;
                    break;
                case ToolNames.RescueToolUnPlugged:
                    if (!message.IsPresent)
                    {
                        BatteryConnected = false;
                        ToolConnected = false;
                    }
                    break;
                case ToolNames.IdCheck:
                    ToolConnected = message.IsPresent;
                    sessionData.IsHDQConnected = message.IsPresent;
                    break;
            }
        }
        #endregion Private Methods


        #region Commands
      
        /// <summary>
        /// The command properties raise no change notification, so bindings see them only because
        /// the constructor assigns them all.
        /// </summary>
        public ICommand BatteryCommand { get; set; }

        public ICommand DashboardCommand { get; set; }
    
        public ICommand LogCommand { get; set; }

        public ICommand ConfigurationCommand { get; set; }

        public ICommand LogoCommand { get; set; }

        public ICommand ToolCheckCommand { get; set; }

        public ICommand HIPCommand { get; set; }

        public ICommand SettingsCommand { get; set; }

        public ICommand CommandDownload { get; set; }
        #endregion
    }
}
