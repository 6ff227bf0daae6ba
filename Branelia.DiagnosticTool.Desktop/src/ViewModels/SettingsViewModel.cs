/*
 * Backs the settings page: the user's language and unit system, the label and action of a single
 * continue, login or logout button, and a version line. The language setter writes into
 * SessionData's user settings, and the unit setter hands the value to UnitService; both then
 * persist through SaveSettingsAndReload, which also switches the UI language when one is set. When
 * the globalization manager changes its resource dictionary, the view model raises change for all
 * its properties and broadcasts a language SettingsChangedMessage. The button text and its handler
 * both test first start-up before login state.
 */
using AutoMapper;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Configuration;
using System.Reflection;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.Extensions;
using Branelia.DiagnosticTool.Desktop.Helpers;
using Branelia.DiagnosticTool.Desktop.Messages;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Essentials.Extensions;
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared session state; the user settings and global settings objects are changed in place
        /// here and then handed to SettingsService to save.
        /// </summary>
        private readonly SessionData SessionData;
        private readonly IFrameNavigationService NavigationService;
        private readonly UnitService UnitService;
        private readonly SettingsService SettingsService;
        private readonly UserService UserService;
        
        public SettingsViewModel(
            IFrameNavigationService navigationService,
            SessionData sessionData,
            SettingsService settingsService,
            UnitService unitService,
            UserService userService)
        {
            NavigationService = navigationService;
            SessionData = sessionData;
            SettingsService = settingsService;
            UnitService = unitService;
            UserService = userService;

            // Lets the view refresh every bound text after a language switch; see
            // MultiLanguageEventHandler.
            GlobalizedApplication.Instance.GlobalizationManager.ResourceDictionaryChangedEvent += MultiLanguageEventHandler;

            ContinueAndLoginAndLogoutCommand = new RelayCommand(HandleContinueAndLoginAndLogout);
            LanguageList = AvailableLanguages.Instance.CultureInfoMap;
        }

        public Dictionary<string, string> LanguageList { get; set; }

        public string SelectedLanguage
        {
            // Falls back in two steps without writing anything back: the stored language, else the
            // first available language that starts with the current culture's two-letter code
            // (current culture de-AT gives "de", matching an entry such as "de-DE" if present),
            // else an empty string.
            get { return SessionData.User.Settings.Language ??  //if no language is set then select culture or delault
                    AvailableLanguages.Instance.FirstOrDefault(x => x.StartsWith(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName)) ?? string.Empty; }
            set
            {
                // Skipping unchanged values avoids a save and a language switch on every binding
                // write.
                if (value != SessionData.User.Settings.Language)
                {
                    SessionData.User.Settings.Language = value;
                    SaveSettingsAndReload();
                }
            }
        }

        public UnitType SelectedSystem
        {
            get { return SessionData.User.Settings.UnitType; }
            set
            {
                // Compared against the stored settings; the new value goes to UnitService rather
                // than being written to the settings object here, and the settings are then saved.
                if (value != SessionData.User.Settings.UnitType)
                {
                    UnitService.Type = value; //update type in service  
                    SaveSettingsAndReload();
                }
            }
        }

        /// <summary>
        /// Builds a new command on each read; running it only broadcasts a unit-system
        /// SettingsChangedMessage and changes no setting.
        /// </summary>
        public ICommand UnitSystemChangedCommand => new RelayCommand(() => Messenger.Default.Send(new SettingsChangedMessage(SettingsCategory.UnitSystem)));

        public string ContinueAndLoginAndLogoutButtonText
        {
            // Returns a resource key, not display text. First start-up wins over login state;
            // otherwise a last logged-in user other than the default user means logout is offered.
            get
            {
                if (SessionData.GlobalSettings.FirstTimeStartUp)
                    return "ContinueButton";
                if (SessionData.GlobalSettings.LastLoggedInUserId != SessionData.DefaultUserId)
                    return "LogoutButton";
                return "LoginButton";
            }
        }

        private void MultiLanguageEventHandler(object sender, ResourceDictionaryChangedEventArgs args)
        {
            // Runs for any resource dictionary change, not only ones started from this page.
            this.NotifyPropertyChangedAll();  //let UI know that new language is set (reloadvalues)            
            Messenger.Default.Send(new SettingsChangedMessage(SettingsCategory.Language));
        }

        /// <summary>
        /// Counterpart of ContinueAndLoginAndLogoutButtonText, though its login branch tests
        /// IsDefaultUserLoggedIn instead of comparing the last logged-in user id.
        /// </summary>
        private void HandleContinueAndLoginAndLogout()
        {
            // On first start this only clears the flag and saves it, then goes on to the main page
            // without any login change; the menu is set again for the started program.
            if (SessionData.GlobalSettings.FirstTimeStartUp)
            {
                // Cleared before saving so the persisted global settings no longer report a first
                // start.
                SessionData.GlobalSettings.FirstTimeStartUp = false;
                SettingsService.SaveGlobalSettings(SessionData.GlobalSettings);
                MessengerInstance.Send(new LoginMessage());
            }
            else if (SessionData.IsDefaultUserLoggedIn)
            {
                // The default user logs in on the login page.
                NavigationService.NavigateTo(PageSourceProvider.GetName<Views.LoginPage>());
                // Returns early so the navigation to the battery page below does not replace the
                // login page.
                return;
            }
            else
            {
                //required as default is logged in (when possible)
                //but there is any user account to login and discard the default without prompt
                WebBrowserHelper.SuppressCookiePersistence();
                // Logging out switches back to the default user, followed by the same LoginMessage
                // as on first start.
                UserService.LoginDefaultUser();
                MessengerInstance.Send(new LoginMessage());
            }

            // Continue and log out end here.
            NavigationService.NavigateTo(PageSourceProvider.GetName<Views.BatteryPage>());
        }

        private void SaveSettingsAndReload()
        {
            // A blank language skips the switch, but the settings are still saved below.
            if (!string.IsNullOrWhiteSpace(SessionData.User.Settings.Language))
            {
                GlobalizedApplication.Instance.GlobalizationManager.SwitchLanguage(SessionData.User.Settings.Language, false);
            }
            var entity = SettingsService.SaveSettings(SessionData.User.Settings);            
        }

        #region Commands

        public ICommand ContinueAndLoginAndLogoutCommand { get; set; }

        #endregion

        #region Info

        public string RunningVersion
        {
            get
            {
                // Version, link timestamp and update file are read again on every access, and the
                // timestamp is formatted as year-month-day.
                var entryAssembly  = System.Reflection.Assembly.GetEntryAssembly();
                var version  = entryAssembly.GetName().Version;
                var timeStamp = entryAssembly.GetLinkerTimestampUtc();
                // Optional app setting; when it is absent or empty the last format argument is an
                // empty string, otherwise the value prefixed with " : ".
                var updateFile = ConfigurationManager.AppSettings["updateFile"];
                var addInfo = string.Format( "U59694-PB-07"
                                           , GlobalizedApplication.Instance.GetResource("Settings_Version")
                                           , version.Major
                                           , version.Minor
                                           ,
                                             GlobalizedApplication.Instance.GetResource("Settings_VersionBuildSep"),
                                             version.Build
                                           , timeStamp.ToString("yyyy-MM-dd")
                                           ,string.IsNullOrEmpty(updateFile)?"":" : " + updateFile);
                return addInfo;
            }
        }
        #endregion
    }
}
