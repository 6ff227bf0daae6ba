/*
 * Drives the embedded browser from LoginViewModel. When the view model's BrowserUrl changes, the
 * browser navigates there. After each page load, the document's visible text is read and passed to
 * HandleLogin if it holds the user-attributes marker. The property handler is attached only while
 * the page is loaded.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Navigation;
using Branelia.DiagnosticTool.Desktop.ViewModels;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    /// <summary>
    /// Hosts the sign-in portal: the browser follows LoginViewModel.BrowserUrl, and the page the
    /// portal returns after sign-on (holding the user's attributes) goes to HandleLogin.
    /// </summary>
    public partial class LoginPage : Page
    {
        private const string UserAttributesMarker = "((Username=>";

        public LoginPage()
        {
            InitializeComponent();
            Loaded += (s, e) => ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            Unloaded += (s, e) => ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        /// <summary>
        /// This is read from the application's locator resource on each access, so the page always
        /// uses the LoginViewModel the locator currently holds.
        /// </summary>
        private static LoginViewModel ViewModel => ((ViewModelLocator)System.Windows.Application.Current.Resources[App.LocatorKey]).Login;

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LoginViewModel.BrowserUrl) && !string.IsNullOrEmpty(ViewModel.BrowserUrl))
            {
                // Dispatcher.Invoke is used because PropertyChanged may be raised off the UI
                // thread.
                Dispatcher.Invoke(() => Browser.Navigate(new Uri(ViewModel.BrowserUrl)));
            }
        }

        private void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            var body = GetComProperty(Browser.Document, "body");
            var text = GetComProperty(body, "innerText") as string;
            if (text != null && text.Contains(UserAttributesMarker))
            {
                ViewModel.HandleLogin(text);
            }
        }

        private static object GetComProperty(object target, string name)
        {
            // Reads a property of the browser's COM document by late binding. A null target gives
            // null, so a missing body gives no text and no login.
            return target?.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, null);
        }
    }
}
