/*
 * A WPF input control that takes one "article/revision/serial" string, checks it against a pattern
 * on every text change, and acts on it when Return is pressed or the continue button is clicked.
 * It confirms the web service, asks whether a rescue tool is already registered for that article
 * and serial, and records a mutation from the bound ArticleNumber, RevisionNumber and SerialNumber
 * to the new values when any differ. On success it broadcasts a ToolCredentialsMessage, clears the
 * box and hides itself. Every failure is shown in TxtError and leaves the control open. Hiding the
 * control clears its text and error, and showing it focuses the text box.
 */
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Models;
using Branelia.DiagnosticTool.Desktop.Messages;
using Branelia.DiagnosticTool.Desktop.Services;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Serilog;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WPFSharp.Globalizer;
using Input = System.Windows.Input;

namespace Branelia.DiagnosticTool.Desktop.Resources.UserControls
{
    /// <summary>
    /// Interaction logic for BraneliaArticleInput.xaml
    /// </summary>
    public partial class BraneliaArticleInput : UserControl
    {
        private readonly ApiService apiService;
        /// <summary>
        /// Resolved once in the constructor from the SimpleIoc default container;
        /// ConnectionAvailable is read after the service refreshes availability.
        /// </summary>
        private readonly SessionData sessionData;
        /// <summary>
        /// Cached once at construction, so it is shown both for pattern failures and for blank
        /// parts; it is not reloaded if the language changes afterwards.
        /// </summary>
        private readonly string errorMessageDoesNotMeetRequirement;

        public BraneliaArticleInput()
        {
            InitializeComponent();

            IsVisibleChanged += BraneliaArticleInput_IsVisibleChanged;

            apiService = SimpleIoc.Default.GetInstance<ApiService>();
            sessionData = SimpleIoc.Default.GetInstance<SessionData>();


            errorMessageDoesNotMeetRequirement = GlobalizedApplication.Instance.GetResource(LocalizationKeys.Error_Invalid_SerialNumberLongerThen15orNoSeperaters).ToString();
        }

        #region Dependency properties
        /// <summary>
        /// The three properties hold the identity currently being edited. They are compared with
        /// the parsed input and sent as the Old* fields of the mutation. They default to null, so
        /// while unset any input counts as changed.
        /// </summary>
        public static readonly DependencyProperty ArticleNumberProperty = DependencyProperty.Register(nameof(ArticleNumber), typeof(string), typeof(BraneliaArticleInput), new PropertyMetadata(null));
        public string ArticleNumber
        {
            get { return (string)GetValue(ArticleNumberProperty); }
            set { SetValue(ArticleNumberProperty, value); }
        }

        public static readonly DependencyProperty RevisionNumberProperty = DependencyProperty.Register(nameof(RevisionNumber), typeof(string), typeof(BraneliaArticleInput), new PropertyMetadata(null));
        public string RevisionNumber
        {
            get { return (string)GetValue(RevisionNumberProperty); }
            set { SetValue(RevisionNumberProperty, value); }
        }

        public static readonly DependencyProperty SerialNumberProperty = DependencyProperty.Register(nameof(SerialNumber), typeof(string), typeof(BraneliaArticleInput), new PropertyMetadata(null));
        public string SerialNumber
        {
            get { return (string)GetValue(SerialNumberProperty); }
            set { SetValue(SerialNumberProperty, value); }
        }
        #endregion

        private void BraneliaArticleInput_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Tests the control's own Visibility property, so a change that comes only from a
            // parent's visibility can still take the first branch.
            if (Visibility == Visibility.Visible)
            {
                // Focus is posted at Render priority so the text box is laid out and visible
                // before it takes the keyboard.
                Dispatcher.BeginInvoke(new Action(() => Input.Keyboard.Focus(TbArticleAndSerial)), DispatcherPriority.Render);
            }
            else
            {
                // Resets the box and hides the error so the next opening starts empty.
                TbArticleAndSerial.Text = string.Empty;
                TxtError.Visibility = Visibility.Collapsed;
            }
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        private async void btContinue_Click(object sender, RoutedEventArgs e)
        {
            await HandleArticleInput();
        }

        private async void TbArticleAndSerial_KeyDown(object sender, Input.KeyEventArgs e)
        {
            if (e.Key == Input.Key.Return)
            {
                await HandleArticleInput();
            }
        }

        /// <summary>
        /// Live validation sets or clears TxtError on each edit, before the user confirms.
        /// </summary>
        private void TbArticleAndSerial_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateInput();
        }

        /// <summary>
        /// The steps run in a fixed order: availability, pattern, blank parts, existence lookup,
        /// optional mutation, then the message. Each failing step writes TxtError and stops.
        /// </summary>
        private async Task HandleArticleInput()
        {
            // Ensure that the web service is available if it was not before.
            await apiService.CheckAndSetWebServiceAvailability();

            if (sessionData.ConnectionAvailable)
            {
                if (ValidateInput())
                {
                    // We already checked the regex filter in de validation
                    var values = TbArticleAndSerial.Text.Split('/');
                    // The pattern guarantees exactly three slash-free parts, so indices 0 to 2
                    // exist; "12345/A1/SN99" gives "12345", "A1" and "SN99".
                    var articleNumber = values[0];
                    var revisionNumber = values[1];
                    var serialNumber = values[2];

                    // The pattern accepts whitespace-only parts, such as "123/ / x", and they are
                    // rejected here instead.
                    if (string.IsNullOrWhiteSpace(articleNumber) || string.IsNullOrWhiteSpace(revisionNumber) || string.IsNullOrWhiteSpace(serialNumber))
                    {
                        TxtError.Text = errorMessageDoesNotMeetRequirement;
                        return;
                    }

                    try
                    {
                        RescueToolDto? rescueTool = null;

                        try
                        {
                            // A 404 or 204 from the service leaves rescueTool null, and the entry
                            // is then treated as not yet registered. Any other failure, another
                            // status too, stops the flow with a connection error.
                            rescueTool = await apiService.CheckRescueToolExist(articleNumber, serialNumber);
                        }
                        catch (ApiException<RemoteServiceErrorResponse> ex) when (ex.StatusCode == 404)
                        {
                            if (ex.StatusCode == 404)
                            {
                                Log.Logger.Information(@$"No rescue tool check registered for Article: {articleNumber} Serial: {serialNumber}");
                            }
                        }
                        catch (ApiException ex) when (ex.StatusCode == 204)
                        {
                            if (ex.StatusCode == 204)
                            {
                                Log.Logger.Information(@$"No rescue tool check registered for Article: {articleNumber} Serial: {serialNumber}");
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Logger.Error(ex, "Failed to check if an rescuetool exist with articleNumber & serialnumber");
                            // Returning here skips the mutation and the message, and the typed
                            // text stays in the box.
                            TxtError.Text = "Failed to check if an rescuetool exist with articleNumber & serialnumber, please check your connection and restart the Rescue tool";
                            return;
                        }

                        // A non-null result means the article and serial are already registered.
                        // The error shows the typed text and the creation date as yyyy-MM-dd.
                        if (rescueTool != null)
                        {
                            TxtError.Text = $"{GlobalizedApplication.Instance.GetResource(LocalizationKeys.Error_RescueTool_Check_Already_Exists)} \n\n {TbArticleAndSerial.Text} \n\n {GlobalizedApplication.Instance.GetResource(LocalizationKeys.Error_RescueTool_Check_Already_Exists_By)} \n {rescueTool.CreationTime.ToString("yyyy-MM-dd")}";
                            return;
                        }
                        else
                        {
                            TxtError.Text = string.Empty;
                        }

                        // Stays true when the input equals the bound values, so an unchanged
                        // identity skips the mutation and goes straight to the message.
                        var created = true;

                        // If we are editing the info of an existing RT no need to add rev or serial
                        if (articleNumber != ArticleNumber || revisionNumber != RevisionNumber || serialNumber != SerialNumber)
                        {
                            try
                            {
                                // The Old* values may be null when the properties were never set.
                                await apiService.CreateArticleRevisionSerialMutationAsync(new CreateUpdateArticleRevisionSerialMutationDto
                                {
                                    OldArticleNumber = this.ArticleNumber,
                                    OldRevisionNumber = this.RevisionNumber,
                                    OldSerialNumber = this.SerialNumber,
                                    NewArticleNumber = articleNumber,
                                    NewRevisionNumber = revisionNumber,
                                    NewSerialNumber = serialNumber
                                });
                            }
                            catch
                            {
                                // Any exception from the mutation suppresses the message and keeps
                                // the control open with a save error.
                                created = false;
                                TxtError.Text = GlobalizedApplication.Instance.GetResource(LocalizationKeys.Error_RescueTool_Check_Save).ToString();
                            }
                        }

                        if (created)
                        {
                            // Only the message carries an upper-cased serial ("sn99" becomes
                            // "SN99"); the lookup and the mutation used the text as typed.
                            var msg = new ToolCredentialsMessage
                            {
                                ArticleNumber = articleNumber,
                                SerialNumber = serialNumber.ToUpper(),
                                Revision = revisionNumber
                            };
                            // Broadcast through the MVVM Light default messenger to every
                            // recipient registered for ToolCredentialsMessage.
                            Messenger.Default.Send(msg);

                            TbArticleAndSerial.Text = string.Empty;
                            Visibility = Visibility.Collapsed;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches failures outside the inner handlers. The log holds the
                        // localization key itself, while the user sees its localized text.
                        Log.Logger.Error(ex, string.Format("{0}.", LocalizationKeys.Error_Reading_And_Parsing_Of_ArticleNumber_Revision_Serial));
                        TxtError.Text = GlobalizedApplication.Instance.GetResource(LocalizationKeys.Error_Reading_And_Parsing_Of_ArticleNumber_Revision_Serial).ToString();
                    }
                }
                else
                {
                    TxtError.Text = errorMessageDoesNotMeetRequirement;
                }
            }
            else
            {
                TxtError.Text = GlobalizedApplication.Instance.GetResource(LocalizationKeys.No_Web_Service_Connection).ToString();
            }
        }

        private bool ValidateInput()
        {
            // Requires 1 to 8 digits, a slash, 1 to 50 non-slash characters, a slash, then 1 to 20
            // non-slash characters. "12345678/B/ABC" matches, while "123456789/B/ABC" (nine
            // digits) and "12/B/C/D" (four parts) fail. In .NET, \d also matches non-ASCII Unicode
            // digits.
            if (Regex.IsMatch(TbArticleAndSerial.Text, @"^\d{1,8}\/[^\/]{1,50}\/[^\/]{1,20}$"))
            {
                TxtError.Text = string.Empty;
                return true;
            }
            else
            {
                TxtError.Text = errorMessageDoesNotMeetRequirement;
                return false;
            }
        }
    }
}
