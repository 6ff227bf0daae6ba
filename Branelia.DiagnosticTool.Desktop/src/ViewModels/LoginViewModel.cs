/*
 * Runs the login screen, which offers a local login with a default user or an online single
 * sign-on login shown in an embedded browser. OnlineLogin asks the SSO service for a login page
 * address, puts it in BrowserUrl and swaps the selection panel for the browser. HandleLogin takes
 * the returned document text, stamps a login date into it, builds a User from its attributes and
 * logs that user in. Both login paths signal success by sending a LoginMessage with
 * HandleNavigation set, rather than navigating here. Each property raises a change notification so
 * the bound view can switch between the browser and the selection panel.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Desktop.Helpers;
using Branelia.DiagnosticTool.Desktop.Messages;
using Branelia.DiagnosticTool.Desktop.Services;
using Serilog;
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        private readonly IFrameNavigationService NavigationService;
        private readonly UserService UserService;
        private readonly SSOservice ssoService;

        private string browserUrl;
        /// <summary>
        /// The browser starts collapsed while selectionWindowVisibility keeps the enum default,
        /// Visible, so the selection panel shows first.
        /// </summary>
        private Visibility browserVisibility = Visibility.Collapsed;
        private Visibility selectionWindowVisibility;

        private string username;
        private string password;
        private string errorMessage;

        public LoginViewModel(IFrameNavigationService navigationService , UserService userService , SSOservice ssoService)
        {
            NavigationService = navigationService;
            UserService = userService;
            this.ssoService = ssoService;

            // The commands are built once here; they are what the view binds to, and the action
            // methods stay private.
            CommandLocalLogin = new RelayCommand(LocalLogin);
            CommandOnlineLogin = new RelayCommand(OnlineLogin);
            CommandGoBack = new RelayCommand(GoBack);
        }

        public string BrowserUrl
        {
            get
            {
                return browserUrl;
            }
            set
            {
                browserUrl = value;
                RaisePropertyChanged("BrowserUrl");
            }
        }

        public Visibility BrowserVisibility
        {
            get
            {
                return browserVisibility;
            }
            set
            {
                browserVisibility = value;
                RaisePropertyChanged("BrowserVisibility");
            }
        }

        public Visibility SelectionWindowVisibility
        {
            get
            {
                return selectionWindowVisibility;
            }
            set
            {
                selectionWindowVisibility = value;
                RaisePropertyChanged("SelectionWindowVisibility");
            }
        }

        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                username = value;
                RaisePropertyChanged( "Username");
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
                RaisePropertyChanged("Password");
            }
        }

        public string ErrorMessage
        {
            set
            {
                errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
            get
            {
                return errorMessage;
            }
        }

        private void LocalLogin()
        {
            // Sends the same LoginMessage as a successful online login, so whatever handles
            // navigation treats both paths alike.
            UserService.LoginDefaultUser();
            MessengerInstance.Send(new LoginMessage
            {
                HandleNavigation = true
            });
        }

        private void OnlineLogin()
        {
            Uri uri = null;
            // The SSO request runs on a pool thread and is waited on synchronously, so the UI
            // thread blocks until the login page address is known; uri stays null if the call
            // throws or the portal does not redirect, and the login error is shown instead.
            try
            {
                System.Threading.Tasks.Task.Run(async () =>  uri = await ssoService.LoginToSyncForce()).Wait();
            }
            catch (AggregateException e)
            {
                // Task.Wait wraps any exception from the SSO call in an AggregateException, so
                // this catch is what keeps a failed request from reaching the UI.
                Log.Logger.Error(e, "The sign-in portal could not be reached");
            }
            if (uri == null)
            {
                // If the resource is missing, the null-conditional leaves ErrorMessage null
                // instead of throwing.
                ErrorMessage = GlobalizedApplication.Instance.GetResource("Locca_LoginError")?.ToString();
                return;
            }
            // AbsoluteUri gives the full address string the browser binding expects.
            BrowserUrl = uri.AbsoluteUri;
            BrowserVisibility = Visibility.Visible;
            SelectionWindowVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// As an async void method its caller cannot await it or see its exceptions, which is why
        /// every failure is caught here and turned into ErrorMessage.
        /// </summary>
        public async void HandleLogin(string documentText)
        {
            try
            {
                WebBrowserHelper.SuppressCookiePersistence();
                // Resetting the bound address moves the browser off the login page before the
                // result is handled.
                BrowserUrl = "about:blank";
                // The login date is stamped first so the User is read from the stamped text.
                documentText = UserService.SetLoginDate(documentText);
                User user = UserService.GetUserInfoFromAttributes(documentText);               
                if(await UserService.LoginUser(user))
                    MessengerInstance.Send(new LoginMessage
                    {
                        HandleNavigation = true
                    });
                else
                    ErrorMessage = GlobalizedApplication.Instance.GetResource("Locca_LoginError")?.ToString();
            }
            catch (Exception)
            {
                ErrorMessage = GlobalizedApplication.Instance.GetResource("Locca_LoginError")?.ToString();
            }
            finally
            {
                // The finally block restores the selection panel after success, a rejected login
                // or an exception alike.
                BrowserVisibility = Visibility.Collapsed;
                SelectionWindowVisibility = Visibility.Visible;
            }
        }

        private void GoBack()
        {
            BrowserVisibility = Visibility.Collapsed;
            SelectionWindowVisibility = Visibility.Visible;
            // GoBack calls this too, so leaving the browser either way goes through
            // SuppressCookiePersistence.
            WebBrowserHelper.SuppressCookiePersistence();
        }

        public ICommand CommandLocalLogin { get; set; }
        public ICommand CommandOnlineLogin { get; set; }
        public ICommand CommandGoBack { get; set; }
    }
}
