/*
 * Sets up the SimpleIoc container for the desktop app and exposes its view models to bindings as
 * properties. At design time it registers only the navigation service. At run time it registers
 * the view models, builds one navigation service that knows every page, resolves several view
 * models and the synchronisation service at once so their constructors run at start-up, and
 * finally asks the rescue tool service for a presence report. Each property asks
 * ServiceLocator.Current again on every read. The static Cleanup disposes the long-lived services
 * and tells the configuration view model to stop its device list watcher.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Desktop.Views;

namespace Branelia.DiagnosticTool.Desktop.ViewModels
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // In design mode no view model is registered or built, and the navigation service is
            // registered by type, without the page list that SetupNavigation adds.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                //necessary here at the locator, does not work in MainViewModel
                //as locator says it has no registration necessary:
                SimpleIoc.Default.Register<IFrameNavigationService, FrameNavigationService>();
            }
            else
            {
                // Registering creates nothing yet; SimpleIoc builds each instance on its first
                // GetInstance and returns that same instance afterwards.
                SimpleIoc.Default.Register<MainViewModel>();
                SimpleIoc.Default.Register<BatteryViewModel>();
                SimpleIoc.Default.Register<DashboardViewModel>();
                SimpleIoc.Default.Register<LogViewModel>();
                SimpleIoc.Default.Register<ToolCheck.ToolCheckDefinitionViewModel>();
                SimpleIoc.Default.Register<ToolCheck.ToolCheckMainViewModel>();
                SimpleIoc.Default.Register<ToolCheck.ToolCheckStartInspectionViewModel>();
                SimpleIoc.Default.Register<HIP.HIPFinaliseViewModel>();
                SimpleIoc.Default.Register<HIP.HIPDefinitionSelectorViewModel>();
                SimpleIoc.Default.Register<HIP.HIPMainViewModel>();
                SimpleIoc.Default.Register<LoginViewModel>();
                SimpleIoc.Default.Register<SettingsViewModel>();
                SimpleIoc.Default.Register<Configuration.ConfigurationViewModel>();

                // Has to run before the GetInstance calls below, because view models whose
                // constructors take IFrameNavigationService, as SettingsViewModel does, can only
                // be built once it is registered.
                SetupNavigation();

                //We need to instanciate App Service to trigger translation copy events on first startup              
                var mainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
                // ReSharper disable once UnusedVariable

                var batteryViewModel = SimpleIoc.Default.GetInstance<BatteryViewModel>(); 
                // ReSharper disable once UnusedVariable
                var dashboardViewModel = SimpleIoc.Default.GetInstance<DashboardViewModel>();
                // ReSharper disable once UnusedVariable
                var logViewModel = SimpleIoc.Default.GetInstance<LogViewModel>();
                // ReSharper disable once UnusedVariable
                var slaveMessageSynchronizer = SimpleIoc.Default.GetInstance<SynchronisationService>();
                // ReSharper disable once UnusedVariable
                var toolCheckDefinitionViewModel = SimpleIoc.Default.GetInstance<ToolCheck.ToolCheckDefinitionViewModel>();
                // ReSharper disable once UnusedVariable
                var hipDefinitionSelectorViewModel = SimpleIoc.Default.GetInstance<HIP.HIPDefinitionSelectorViewModel>();
                // Runs last, after the eager resolves, so the view models and synchronisation
                // service resolved above already exist when the report is requested.
                RequestToolPresence();
            }   
        }

        /// <summary>
        /// Each read asks the locator again; nothing is cached in this class.
        /// </summary>
        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();

        public BatteryViewModel Battery => ServiceLocator.Current.GetInstance<BatteryViewModel>();

        public DashboardViewModel Dashboard => ServiceLocator.Current.GetInstance<DashboardViewModel>();

        public LogViewModel Log => ServiceLocator.Current.GetInstance<LogViewModel>(); 

        public HIP.HIPFinaliseViewModel HIPFinalise => ServiceLocator.Current.GetInstance<HIP.HIPFinaliseViewModel>();
        
        public LoginViewModel Login => ServiceLocator.Current.GetInstance<LoginViewModel>();         

        public SettingsViewModel Settings => ServiceLocator.Current.GetInstance<SettingsViewModel>();

        public HIP.HIPDefinitionSelectorViewModel HIPDefinitionSelector => ServiceLocator.Current.GetInstance<HIP.HIPDefinitionSelectorViewModel>();

        public HIP.HIPMainViewModel HIPMain => ServiceLocator.Current.GetInstance<HIP.HIPMainViewModel>();

        /// <summary>
        /// Not taken from the container: it passes on HIPMain's active diagnostic, and is null when
        /// that is null or when HIPMain itself is null.
        /// </summary>
        public HIP.HIPDiagnosticInspectionObservable HIPDiagnostic => HIPMain?.ActiveHIPDiagnostic;

        public ToolCheck.ToolCheckDefinitionViewModel ToolCheckDefinition => ServiceLocator.Current.GetInstance<ToolCheck.ToolCheckDefinitionViewModel>();

        public ToolCheck.ToolCheckMainViewModel ToolCheckMain => ServiceLocator.Current.GetInstance<ToolCheck.ToolCheckMainViewModel>();

        public ToolCheck.ToolCheckStartInspectionViewModel ToolCheckStartInspection => ServiceLocator.Current.GetInstance<ToolCheck.ToolCheckStartInspectionViewModel>();

        public Configuration.ConfigurationViewModel Configuration => ServiceLocator.Current.GetInstance<Configuration.ConfigurationViewModel>();

        /// <summary>
        /// Registers every page the app navigates to by type, including LoginPage and BatteryPage,
        /// which SettingsViewModel navigates to by name.
        /// </summary>
        private void SetupNavigation()
        {
            var navigationService = new FrameNavigationService();
            navigationService.AddKnownPage<BatteryPage>();
            navigationService.AddKnownPage<DashboardPage>();
            navigationService.AddKnownPage<LogPage>();
            navigationService.AddKnownPage<LoginPage>();
            navigationService.AddKnownPage<SettingsPage>();
            navigationService.AddKnownPage<ToolCheckDefinitionPage>();
            navigationService.AddKnownPage<ToolCheckMainPage>();
            navigationService.AddKnownPage<ToolCheckStartInspectionPage>();
            navigationService.AddKnownPage<ToolCheckDiagnosticPage>();
            navigationService.AddKnownPage<HIPDefinitionSelectionPage>();
            navigationService.AddKnownPage<HIPMainPage>();
            navigationService.AddKnownPage<HIPInspectionsPage>();
            navigationService.AddKnownPage<HIPDiagnosticPage>();
            navigationService.AddKnownPage<HIPFinalisePage>();            
            navigationService.AddKnownPage<ConfigurationPage>();

            // The factory returns this one captured instance, so every consumer of
            // IFrameNavigationService shares it and its page list.
            SimpleIoc.Default.Register<IFrameNavigationService>(() => navigationService);
        }

        private void RequestToolPresence()
        {
         // A one-shot request at start-up; nothing here waits for or reads the report.
         var toolService = SimpleIoc.Default.GetInstance<HDQ.RescueToolService>();
         toolService.RequestPresenceReport();
        }

        /// <summary>
        /// Static, so it runs without a locator instance. Each service is fetched through
        /// SimpleIoc, which builds any that were never created; ConfigurationViewModel, for
        /// example, is not among the eager resolves at start-up.
        /// </summary>
        public static void Cleanup()
        {
            SimpleIoc.Default.GetInstance<Services.SynchronisationService>().Dispose();
            SimpleIoc.Default.GetInstance<Services.ApiService>().Dispose();
            //make sure device demon stops watching:
            SimpleIoc.Default.GetInstance<Configuration.ConfigurationViewModel>().KillDeviceListWatcher = true;

            // The rescue tool service is disposed last, after the device list watcher has been
            // told to stop.
            SimpleIoc.Default.GetInstance<HDQ.RescueToolService>().Dispose();
        }
    }
}
