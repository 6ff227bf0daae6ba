/*
 * Brings the desktop program up and tears it down. OnStartup prepares the database, sends Serilog
 * output to its SQLite file, makes SimpleIoc the service locator, fills it with the services,
 * stores a ViewModelLocator among the application resources, starts RescueToolService and shows
 * the main window. The container must be filled before the locator or RescueToolService are
 * resolved. OnExit cleans up the view models before flushing the log.
 */
using System.IO;
using System.Windows;
using AutoMapper;
using AutoMapper.Configuration;
using Branelia.DiagnosticTool.Bluetooth;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Desktop.ViewModels;
using Branelia.DiagnosticTool.Desktop.Views;
using Branelia.DiagnosticTool.Essentials;
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HIP;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using Serilog;
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop
{
    /// <summary>
    /// Starts the program once the Globalizer has loaded the language: logging, the services the
    /// view models are built from, the view model locator, the HDQ worker, then the main window.
    /// </summary>
    public partial class App : GlobalizedApplication
    {
        /// <summary>
        /// Key of the application resource that holds the ViewModelLocator created in OnStartup.
        /// </summary>
        public const string LocatorKey = "Locator";

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The database, with its Logs table, is made before the first line is logged into it.
            using (var context = new SDTContext())
            {
                // With false, EF runs the initializer only if it has not already run for this
                // context type in the process.
                context.Database.Initialize(false);
            }
            Log.Logger = new LoggerConfiguration()
                .WriteTo.SQLite(Path.Combine(LocalDataProvider.GetRoot(), AppSettings.DatabaseFile))
                .CreateLogger();
            Log.Information("Starting {Version}", typeof(App).Assembly.GetName().Version);

            // Set before registering and resolving, so ServiceLocator.Current and
            // SimpleIoc.Default are the same container.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            RegisterServices();

            Resources[LocatorKey] = new ViewModelLocator();
            // Resolved only after RegisterServices, so its constructor dependencies can be built
            // from the registrations.
            SimpleIoc.Default.GetInstance<RescueToolService>().Start();

            MainWindow = new MainWindow();
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Runs before CloseAndFlush, so anything logged during cleanup still reaches the
            // SQLite sink.
            ViewModelLocator.Cleanup();
            Log.CloseAndFlush();
            base.OnExit(e);
        }

        private static void RegisterServices()
        {
            var ioc = SimpleIoc.Default;

            // The AutoMapper configuration is built once; the factory returns that same mapper on
            // each resolve.
            var mapperConfiguration = new MapperConfigurationExpression();
            AutoMapperRegistrar.Register(mapperConfiguration);
            var mapper = new MapperConfiguration(mapperConfiguration).CreateMapper();
            ioc.Register<IMapper>(() => mapper);

            // SimpleIoc builds each type when it is first requested and fills its constructor from
            // these registrations, so the order of these lines does not decide creation order.
            ioc.Register<SessionData>();
            ioc.Register<DatabaseHelper>();
            ioc.Register<SettingsService>();
            ioc.Register<ApiService>();
            ioc.Register<UserService>();
            ioc.Register<UnitService>();
            ioc.Register<DiagnosticDataService>();
            ioc.Register<FirmwareService>();
            ioc.Register<DefinitionProvider>();
            ioc.Register<LogService>();
            ioc.Register<HIPService>();
            ioc.Register<ToolCheckService>();
            ioc.Register<SynchronisationService>();
            ioc.Register<PdfService>();
            ioc.Register<SSOservice>();
            ioc.Register<ConfigurationService>();

            // HIP's types go into the same default container.
            HIPSimpleIocRegistrar.Register();

            // A factory is used so SimpleIoc calls the parameterless constructor instead of
            // choosing one itself.
            ioc.Register(() => new ToolDefinitionProvider());
            ioc.Register<ToolModelInfoProvider>();
            ioc.Register<ToolCommandInfoProvider>();
            ioc.Register<ToolDataSerializer>();
            ioc.Register<RescueToolService>();

            ioc.Register<BluetoothService>();
        }
    }
}
