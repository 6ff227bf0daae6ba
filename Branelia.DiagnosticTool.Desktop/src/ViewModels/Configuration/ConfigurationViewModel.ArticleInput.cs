/*
 * Runs the step where a user enters an article/revision/serial text and the connected rescue tool
 * is identified, configured and registered. OnArticleAndSerialTextInputKeyDown checks web service
 * availability, validates and splits the text, and asks the registry whether the serial is already
 * taken. It then calls LoadConfigurations, writes the credentials over Bluetooth, records the tool
 * in the database and starts the configuration update. LoadConfigurations stores its result on
 * SystemObservable and sets HasUpdate and UpdateButtonText, so calling it has side effects beyond
 * its return value. WaitUntilDongleIsOperational polls the dongle status once per second until it
 * reads Normal.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Bluetooth.Enums;
using Branelia.DiagnosticTool.Bluetooth.Model;
using Branelia.DiagnosticTool.Desktop.Helpers;
using Branelia.DiagnosticTool.Desktop.Views;
using Serilog;
using System;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.Configuration
{
    public partial class ConfigurationViewModel : ViewModelBase
    {
        /// <summary>
        /// Every failure path ends in one of two ways: an early return after setting
        /// ArticleAndSerialErrorText, or the outer catch, which shows message_configuration_failed.
        /// Nothing in this method sets ContinueEnabled back to true.
        /// </summary>
        public async Task OnArticleAndSerialTextInputKeyDown(KeyEventArgs key)
        {
            Log.Logger.Information("");
            Credentials newCredentialData = null;
            ContinueEnabled = false;
            var writeCredentialsSucceeded = false;

            // This check completes before sessionData.ConnectionAvailable is read on the next
            // line. LoadConfigurations repeats the same check, so a successful attempt checks
            // availability twice.
            await apiService.CheckAndSetWebServiceAvailability();

            if (!sessionData.ConnectionAvailable)
            {
                Log.Logger.Error("Session requires to have a connection");
                ArticleAndSerialErrorText = GlobalizedApplication.Instance.GetResource("message_only_work_with_internet_connection").ToString();
                return;
            }
            else
            {
                Log.Logger.Information("Internet connection available");
            }

            if (await ValidateInput())
            {

                // Indexes 1 and 2 are read directly, outside any try, so the text must split into
                // at least three parts here. Any parts after the third are ignored. Example:
                // "1234/A/5678" gives article 1234, revision A and serial 5678; "1234/A/5678/9"
                // gives the same values.
                var articleAndSerialParts = ArticleAndSerialText.Split('/');
                var articleNumber = articleAndSerialParts[0];
                var revisionNumber = articleAndSerialParts[1];
                var serialNumber = articleAndSerialParts[2];

                // A text such as "1234//5678" splits into three parts but has an empty revision,
                // so it ends here and shows ErrorMessageDoesNotMeetRequirement.
                if (!string.IsNullOrWhiteSpace(articleNumber) && !string.IsNullOrWhiteSpace(revisionNumber) && !string.IsNullOrWhiteSpace(serialNumber))
                {
                    // Exceptions rethrown from the inner blocks land in the matching catch at the
                    // end of this try. These are non-404 registry errors, non-SSL API errors,
                    // database failures and failures in StartUpdatingConfig. That catch replaces
                    // any specific error text with message_configuration_failed.
                    try
                    {
                        try
                        {
                            Log.Logger.Information("Checking if rescue tool already exist in the database");

                            // Check database to ensure there are no more than one serial number
                            var registeredTool = await apiService.CheckRescueToolExist(articleNumber, serialNumber);

                            // A registered tool stops the flow before any configuration is loaded
                            // or written. The message joins the localized text, the entered text
                            // and the creation time, formatted day-month-year with 24-hour time.
                            if (registeredTool != null)
                            {
                                ArticleAndSerialErrorText = string.Format
                                (
                                    "{0} {1} {2} {3}",
                                    GlobalizedApplication.Instance.GetResource("error_message_serial_number_already_exists"),
                                    ArticleAndSerialText,
                                    GlobalizedApplication.Instance.GetResource("message_registered_at"),
                                    registeredTool.CreationTime.ToString("dd-MM-yyyy HH:mm")
                                );
                                return;
                            }
                        }
                        catch (ApiException<RemoteServiceErrorResponse> ex)
                        {
                            // A free serial is reported by the registry as NotFound, so this
                            // exception is the expected path for a new tool and execution
                            // continues to the configuration step. Any other status stops the
                            // device, as the other API errors below do.
                            if (ex.StatusCode == (int)HttpStatusCode.NotFound)
                            {
                                // Continue with normal operation. This is a not found error, but in this case a not found error is the valid option
                                Log.Logger.Information($"Rescue tool {articleNumber}-{serialNumber} not found in database");
                            }
                            else
                            {
                                // A throw inside a catch clause is not seen by the sibling catch
                                // clauses below. It goes straight to the outer catch.
                                throw;
                            }
                        }
                        catch (ApiException ex)
                        {
                            // Only this exact message text is tolerated. The flow then goes on to
                            // load the configuration without knowing whether the serial is
                            // registered.
                            if (ex.Message.Contains("SSL connection could not be established, see inner exception"))
                            {
                                Log.Logger.Error(ex, $"Check database SSL error rescue tool {articleNumber}-{serialNumber}");
                                // Cannot connect to API or no internet
                                // Do nothing
                            }
                            else
                            {
                                // All other errors should stop the device
                                throw;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any other exception type ends the attempt with this fixed English
                            // text instead of a localized resource.
                            Log.Logger.Error(ex, "Checking rescuetool in database failed");
                            ArticleAndSerialErrorText = "Failed to check database, please check connection";
                            return;
                        }

                        ConfigurationObservable configurationObservable = null;
                        try
                        {
                            Log.Logger.Information("Loading configurations.");
                            // Article and revision are both non-null here, so LoadConfigurations
                            // does not fall back to the stored values. It catches its own errors
                            // and returns null, so a failed load usually shows up in the null
                            // check below rather than in this try's catch. It also sets
                            // SystemObservable.Configuration, Type, Model and HasUpdate before the
                            // credentials are written.
                            configurationObservable = await LoadConfigurations(articleNumber, revisionNumber);

                            // The null-conditional covers both a missing configuration and a
                            // configuration without a device.
                            if (configurationObservable?.Device is null)
                            {
                                ArticleAndSerialErrorText = "No configuration found for article, revision and serialnumber: " + ArticleAndSerialText;
                                Log.Logger.Error("No configuration found for article, revision and serialnumber: " + ArticleAndSerialText);
                                return;
                            }
                            else
                            {
                                ArticleAndSerialRemarkText = "Pairing the rescue tool with the application...";
                                ArticleAndSerialErrorText = string.Empty;

                                // The device id is cast to uint?. The ESC serial comes from the
                                // state already read from the tool, not from the typed text.
                                newCredentialData = new Credentials
                                {
                                    ArticleNumber = articleNumber,
                                    RevisionNumber = revisionNumber,
                                    DeviceId = (uint?)configurationObservable.Device.Id,
                                    Model = configurationObservable.Model,
                                    Type = configurationObservable.Type,
                                    SerialNumber = serialNumber,
                                    EscSerialNumber = SystemObservable.EscSerial
                                };
                                // If this returns false, the identity is not on the tool: the
                                // failure is shown and nothing is registered or configured.
                                writeCredentialsSucceeded = await bluetoothService.TryWriteCredentials(newCredentialData);
                                // The pairing remark is cleared whether the write succeeded or
                                // failed.
                                ArticleAndSerialRemarkText = string.Empty;
                                if (!writeCredentialsSucceeded)
                                {
                                    ArticleAndSerialErrorText = GlobalizedApplication.Instance.GetResource("message_configuration_failed").ToString();
                                    Log.Logger.Error("Writing the credentials to the rescue tool failed");
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ArticleAndSerialErrorText = "Failed to load configuration.";
                            Log.Logger.Error(ex, ArticleAndSerialErrorText);
                            return;
                        }

                        // Only a successful credential write reaches this point; every other path
                        // inside the preceding try returns.
                        ArticleAndSerialErrorText = string.Empty;
                        ArticleAndSerialRemarkText = string.Empty;

                        if (writeCredentialsSucceeded)
                        {
                            // isNewDevice is cleared after a successful insert. A repeat attempt
                            // for the same tool then goes to the identity comparison instead of
                            // inserting again.
                            if (isNewDevice)
                            {
                                try
                                {
                                    Log.Logger.Information("Add new RescueTool in the database");

                                    var version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                                    await CreateRescueToolAsync(new CreateUpdateRescueToolDto
                                    {
                                        ArticleNumber = newCredentialData.ArticleNumber,
                                        RevisionNumber = newCredentialData.RevisionNumber,
                                        SerialNumber = newCredentialData.SerialNumber,
                                        HdsApplicationVersion = $"{version.Major}.{version.Minor}.{version.Build}",
                                        BluetoothFirmwareVersion = SystemObservable.DongleFirmwareVersion,
                                        BluetoothSerialNumber = SystemObservable.DongleSerialNumber,
                                        EscSoftwareFirmwareVersion = SystemObservable.EscFirmwareVersion,
                                        EscSerialNumber = SystemObservable.EscSerial
                                    });

                                    isNewDevice = false;

                                    Log.Logger.Information($"RescueTool {newCredentialData.ArticleNumber}-{newCredentialData.RevisionNumber}-{newCredentialData.SerialNumber} has been created in the database");
                                }
                                catch (Exception ex)
                                {
                                    ArticleAndSerialErrorText = GlobalizedApplication.Instance.GetResource("message_questor_connection_add_rescuetool_failed").ToString();
                                    Log.Logger.Error(ex, ArticleAndSerialErrorText);

                                    // The localized text set above is overwritten by the outer
                                    // catch, which also logs the exception a second time.
                                    throw;
                                }

                            }
                            // Check if article, revision or serialnumber was modified
                            else if (articleNumber != SystemObservable.ArticleNumber || revisionNumber != SystemObservable.RevisionNumber || serialNumber != SystemObservable.SerialNumber)
                            {
                                // Runs only when the entered values differ from those
                                // SystemObservable holds for the tool. When they match and the
                                // device is not new, no database call is made and the flow goes
                                // straight to the update. Example: the tool holds 1234/A/5678 and
                                // 1234/B/5678 is entered, so a record for the new identity is
                                // created, followed by a mutation from A to B.
                                try
                                {
                                    Log.Logger.Information("Add new RescueTool in the database because the rescuetool does not exist.");

                                    var version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                                    await CreateRescueToolAsync(new CreateUpdateRescueToolDto
                                    {
                                        ArticleNumber = newCredentialData.ArticleNumber,
                                        RevisionNumber = newCredentialData.RevisionNumber,
                                        SerialNumber = newCredentialData.SerialNumber,
                                        HdsApplicationVersion = $"{version.Major}.{version.Minor}.{version.Build}",
                                        BluetoothFirmwareVersion = SystemObservable.DongleFirmwareVersion,
                                        BluetoothSerialNumber = SystemObservable.DongleSerialNumber,
                                        EscSoftwareFirmwareVersion = SystemObservable.EscFirmwareVersion,
                                        EscSerialNumber = SystemObservable.EscSerial
                                    });

                                    // The Old values are read from SystemObservable at this point,
                                    // so they must still hold the tool's previous identity.
                                    // Nothing earlier in this method assigns ArticleNumber,
                                    // RevisionNumber or SerialNumber there.
                                    var data = new CreateUpdateArticleRevisionSerialMutationDto
                                    {
                                        OldArticleNumber = SystemObservable.ArticleNumber,
                                        OldRevisionNumber = SystemObservable.RevisionNumber,
                                        OldSerialNumber = SystemObservable.SerialNumber,
                                        NewArticleNumber = articleNumber,
                                        NewRevisionNumber = revisionNumber,
                                        NewSerialNumber = serialNumber,
                                    };

                                    // The mutation is sent after the rescue tool record is
                                    // created. If the mutation fails, the created record is not
                                    // removed here.
                                    await CreateArticleRevisionSerialMutationAsync(data);

                                    Log.Logger.Information($"RescueTool has been created in the database: {articleNumber}-{revisionNumber}-{serialNumber}");
                                }
                                catch
                                {
                                    // This catch does not log. The outer catch logs the exception
                                    // and replaces this text.
                                    ArticleAndSerialErrorText = GlobalizedApplication.Instance.GetResource("message_questor_connection_add_rescuetool_failed").ToString();
                                    throw;
                                }
                            }
                        }
                        ArticleAndSerialRemarkText = string.Empty;
                        ArticleAndSerialText = string.Empty;
                        // The input is hidden and HasUpdate is forced to true. This overrides
                        // whatever LoadConfigurations decided from the configuration key.
                        IsShowingArticleInput = false;
                        HasUpdate = true;
                        // An exception from the update is caught by the outer catch. By then the
                        // input panel has already been hidden.
                        await StartUpdatingConfig();
                    }
                    catch (Exception ex)
                    {
                        Log.Logger.Error(ex, "Configuring the rescue tool failed");
                        ArticleAndSerialRemarkText = "";
                        ArticleAndSerialErrorText = GlobalizedApplication.Instance.GetResource("message_configuration_failed").ToString();
                    }
                }
                else
                {
                    ArticleAndSerialErrorText = ErrorMessageDoesNotMeetRequirement;
                }
                articleNumber = null;
                revisionNumber = null;
                serialNumber = null;
            }

            newCredentialData = null;

        }

        /// <summary>
        /// The DongleOperationalStatus property is read again on each pass, so the loop ends only
        /// when that value becomes Normal. There is no limit on attempts, and the method returns
        /// true whenever it returns. If the status is already Normal, no request is sent.
        /// </summary>
        public async Task<bool> WaitUntilDongleIsOperational()
        {
            while (DongleOperationalStatus != DongleOperationalStatus.Normal)
            {
                // make sure ecu has registered the dongle.
                await bluetoothService.SendDongleStatusRequestMessage();

                // This delay spaces the status requests one second apart.
                await Task.Delay(TimeSpan.FromSeconds(1.0));
            }

            return true;
        }

        /// <summary>
        /// Load the configurations, If no article and revision is given check the system or asks to enter it.
        /// </summary>
        /// <param name="articleNumber"></param>
        /// <param name="revisionNumber"></param>
        public async Task<ConfigurationObservable> LoadConfigurations(string articleNumber = null, string revisionNumber = null)
        {
            Log.Logger.Information("");
            ConfigurationObservable configurationObservable = null;

            // Check for the current configuration.
            if (articleNumber == null && revisionNumber == null)
            {
                // The stored values are used only when both arguments are null. A call such as
                // LoadConfigurations("1234") keeps revision null.
                articleNumber = SystemObservable.ArticleNumber;
                revisionNumber = SystemObservable.RevisionNumber;
            }

            try
            {
                ConfigurationMessage = "Connecting to the web service...";

                await apiService.CheckAndSetWebServiceAvailability();

                if (sessionData.ConnectionAvailable)
                {
                    configurationObservable = await configurationService.GetConfiguration(articleNumber, revisionNumber);

                    // The stored configuration is replaced even when the service returns null, so
                    // a failed lookup clears the previous one.
                    SystemObservable.Configuration = configurationObservable;
                    if (configurationObservable != null)
                    {
                        ConfigurationMessage = string.Empty;
                        SystemObservable.Type = configurationObservable.Type;
                        SystemObservable.Model = configurationObservable.Model;

                        if (configurationObservable?.Device is DeviceObservable device)
                        {
                            // Check if current configuration is the right device
                            if (SystemObservable.ConfigurationKey != device.Id)
                            {
                                // A configuration whose device id differs from the key stored on
                                // the tool offers an update. Example: device id 42 gives the
                                // localized label followed by " ID:42".
                                HasUpdate = true;
                                UpdateButtonText = GlobalizedApplication.Instance.GetResource("label_manual_update").ToString() + string.Format(" ID:{0}", device.Id);
                                //set all parameters to false to check if they are true in the current device
                                device.Parameters.ForEach((x) => x.Confirmed = false);
                            }
                            else
                            {
                                HasUpdate = false;
                            }
                        }
                        else
                        {
                            // Cannot show an updatebutton without a device
                            HasUpdate = false;
                        }
                    }
                    else
                    {
                        // The serial in this message comes from SystemObservable, because this
                        // method receives no serial. During first entry it can differ from the
                        // typed serial.
                        ConfigurationMessage = "No configuration found for article, revision and serialnumber: " + $"{articleNumber}-{revisionNumber}-{SystemObservable.SerialNumber}";
                    }
                }
                else
                {
                    ConfigurationMessage = "No connection to the web service.";
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and shown as a message but not rethrown. If one occurs
                // after GetConfiguration returned, for example while resetting parameters, the
                // loaded object is still returned.
                Log.Logger.Error(ex, $"Loading configuration failed");
                ConfigurationMessage = $"Loading configuration failed";
            }

            Log.Logger.Information($"SystemObservable configuration: " +
                $"Article: {articleNumber} " +
                $"Revision: {revisionNumber}");

            // Returns null when there is no connection, when no configuration is found, or when
            // the load itself throws.
            return configurationObservable;
        }
    }
}
