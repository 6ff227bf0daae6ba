// Stand-in for WPFSharp.Globalizer (not served): an Application whose resources come from the
// culture dictionaries under Globalization/<culture>/ beside the program, switched at run time.
using System.Globalization;
using System.Windows;

namespace WPFSharp.Globalizer
{
    public class GlobalizedApplication : Application
    {
        public const string DefaultLanguage = "en-US";

        public GlobalizedApplication()
        {
            Instance = this;
            GlobalizationManager = new GlobalizationManager(this);
        }

        public static GlobalizedApplication Instance { get; private set; }

        public GlobalizationManager GlobalizationManager { get; }

        /// <summary>The resource under this key in the application's dictionaries, or null.</summary>
        public object GetResource(string key) => TryFindResource(key);

        /// <summary>Loads the system's language (the default language under it) before the program starts.</summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            GlobalizationManager.SwitchLanguage(CultureInfo.CurrentUICulture.Name, true);
            base.OnStartup(e);
        }
    }
}
