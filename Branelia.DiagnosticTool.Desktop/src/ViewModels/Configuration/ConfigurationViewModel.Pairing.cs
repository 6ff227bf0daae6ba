/*
 * Runs the Bluetooth pairing step of the configuration screen and fills SystemObservable with the
 * paired unit's identity. LoadInformation runs only for a fabrication engineer. It picks a passkey
 * or MAC address, pairs, and waits for authorization. It then calls LoadCredentials, which polls
 * the Bluetooth service's shared loadingCredentials flag. Finally it either asks for article input
 * or loads every configuration. PassKeyMessage carries each stage's status to the UI, and IsBusy
 * stays set until the flow ends on any path.
 */
using GalaSoft.MvvmLight;
using Branelia.DiagnosticTool.Bluetooth;
using Branelia.DiagnosticTool.Bluetooth.Model;
using Branelia.DiagnosticTool.Desktop.Exceptions;
using Branelia.DiagnosticTool.Desktop.Messages;
using Branelia.DiagnosticTool.Desktop.Services;
using Newtonsoft.Json;
using Serilog;
using System;
using System.IO;
using System.Threading.Tasks;
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.Configuration
{
    public partial class ConfigurationViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts credential loading in the service, then polls its loadingCredentials flag once
        /// per second. The flag is checked before each delay, so the tenth failed check throws
        /// after about 10 seconds. Returns null when the loaded credentials report IsEmpty.
        /// </summary>
        private async Task<Credentials> LoadCredentials()
        {
            await bluetoothService.InitCredentialLoading();

#pragma warning disable S2189 // Loops should not be infinite - Is suppressed by timeout
            var timeout = 0;
            while (bluetoothService.loadingCredentials)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));

                timeout++;
                if (timeout > 9)
                {
                    // Clears the service flag before throwing, so a later call does not start out
                    // seeing it still set.
                    bluetoothService.loadingCredentials = false;
                    throw new CredentialGetException((WPFSharp.Globalizer.GlobalizedApplication.Instance.GetResource("Credential_TimeOut_Txt")).ToString() ?? "");
                }
            }
#pragma warning restore S2189 // Loops should not be infinite

            // The JSON round-trip returns a separate Credentials instance, so later changes to
            // bluetoothService.Credentials do not reach the returned object.
            var credentialsJson = JsonConvert.SerializeObject(bluetoothService.Credentials);
            var copy = JsonConvert.DeserializeObject<Credentials>(credentialsJson);
            return copy.IsEmpty ? null : copy;
        }

        public async Task LoadInformation()
        {
            try
            {
                IsBusy = true;

                // Any other user returns at once, with IsBusy reset by the finally block.
                if (IsFabricationEngineer)
                {
                    if (SelectedBluetoothConnection != null)
                    {
                        // A passkey the user typed takes precedence; the selected connection's MAC
                        // address is used only when the field is blank.
                        if (string.IsNullOrWhiteSpace(PassKeyOrMacAddress))
                        { 
                            PassKeyOrMacAddress = BluetoothSecurity.BluetoothAddressToMacAddress(SelectedBluetoothConnection.BluetoothAddress);
                            Log.Logger.Information("BluetoothAddress: " + PassKeyOrMacAddress + " has been chosen as PassKey.");
                        }
                    }


                    if (IsFabricationEngineer)
                    {
                        // Still blank here means no connection was selected and nothing was typed,
                        // so the flow stops with a prompt.
                        if (string.IsNullOrWhiteSpace(PassKeyOrMacAddress))
                        {
                            PassKeyMessage = (WPFSharp.Globalizer.GlobalizedApplication.Instance.GetResource(Constants.PasskeyInputValid)).ToString();
                            return;
                        }
                    }
                }
                else
                {
                    return;
                }

                PassKeyMessage = (WPFSharp.Globalizer.GlobalizedApplication.Instance.GetResource(Constants.EnterPasskey)).ToString();

                Log.Logger.Information("Pairing bluetooth device");
                bool isPaired;
                if (IsFabricationEngineer)
                {
                    isPaired = await bluetoothService.PairToDevicesMacAddressAsync(PassKeyOrMacAddress);
                    if (!isPaired)
                    {
                        PassKeyMessage = (WPFSharp.Globalizer.GlobalizedApplication.Instance.GetResource(Constants.CouldNotPair)).ToString();
                        Log.Logger.Error("unable to pair bluetooth device");
                        return;
                    }
                    // PairSuccess is assigned directly, not looked up as a localized resource like
                    // the other messages.
                    PassKeyMessage = Constants.PairSuccess;

                    //Counter used for a safty mecanism that will loop inner loop for a max of 20 seconds (counter*delay) if the authorization goes bad or not finish
                    int counter = 0;
                    bool timeout = false;
                    try
                    {
                        isAuthorizing = await bluetoothService.AuthorizeDeviceMacAddressAsync(PassKeyOrMacAddress);

                        // Ends when isAuthorizing is false or after 20 one-second waits. This loop
                        // never changes isAuthorizing itself.
                        while (isAuthorizing && !timeout)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                            counter++;
                            if (counter == 20)
                            {
                                timeout = true;
                            }
                        }
                    }
                    catch (IOException)
                    {
                        isAuthorised = false;
                        PassKeyMessage = Constants.ConnectionFailed;
                        Log.Logger.Error(Constants.ConnectionFailed);

                        await Task.Delay(TimeSpan.FromSeconds(5));
                    }

                    if (isAuthorised)
                    {
                        PassKeyMessage = Constants.SystemPaired;

                        await Task.Delay(TimeSpan.FromSeconds(3));
                        Log.Logger.Information(Constants.SystemPaired);
                    }
                }
                else
                {
                    isPaired = await bluetoothService.PairDeviceByBluetoothAddress(SelectedBluetoothConnection.BluetoothAddress);
                }

                if (!isPaired)
                {
                    PassKeyMessage = (WPFSharp.Globalizer.GlobalizedApplication.Instance.GetResource(Constants.CouldNotPair)).ToString();
                    Log.Logger.Error("unable to pair bluetooth device");
                    return;
                }

                try
                {
                    Log.Logger.Information("Making Post request for the credentials");
                    PassKeyMessage = "Loading system information";
                    isNewDevice = false;
                    // Clears the previous device's values first, so the article, revision and
                    // serial check below cannot pass on stale data when no credentials arrive.
                    SystemObservable.ConfigurationKey = null;
                    SystemObservable.ArticleNumber = null;
                    SystemObservable.RevisionNumber = null;
                    SystemObservable.SerialNumber = null;
                    SystemObservable.EscSerial = null;
                    SystemObservable.Model = null;
                    SystemObservable.Type = null;

                    var credentials = await LoadCredentials();


                    // Credentials that are null or not IsPopulated leave every field null, which
                    // sends a fabrication engineer to the article input.
                    if (credentials != null && credentials.IsPopulated)
                    {
                        SystemObservable.ConfigurationKey = credentials.DeviceId;
                        SystemObservable.ArticleNumber = credentials.ArticleNumber;
                        SystemObservable.RevisionNumber = credentials.RevisionNumber;
                        SystemObservable.SerialNumber = credentials.SerialNumber;
                        SystemObservable.EscSerial = credentials.EscSerialNumber;
                        SystemObservable.Model = credentials.Model;
                        SystemObservable.Type = credentials.Type;

                        Log.Logger.Information("Credentials loaded from http request");
                    }

                    if (IsFabricationEngineer)
                    {
                        // Example: a serial number is present but the revision number is empty.
                        // The device is treated as new, the passkey input is swapped for the
                        // article input, and configurations are not loaded here.
                        if (string.IsNullOrEmpty(SystemObservable.ArticleNumber) || string.IsNullOrEmpty(SystemObservable.RevisionNumber) || string.IsNullOrEmpty(SystemObservable.SerialNumber))
                        {
                            isNewDevice = true;
                            PassKeyMessage = string.Empty;
                            IsShowingPassKeyInput = false;
                            IsShowingArticleInput = true;

                            return;
                        }
                    }

                    //Will load all configurations available regardless of article number and set it up for configuration
                    await LoadConfigurations(null, null);
                }
                catch (CredentialGetException e)
                {
                    Log.Logger.Error(e, e.Message ?? "");
                    PassKeyMessage = (WPFSharp.Globalizer.GlobalizedApplication.Instance.GetResource("Credential_TimeOut_Txt")).ToString();
                    return;
                }
                catch (Exception e)
                {
                    Log.Logger.Error(e, e.Message ?? "");
                    PassKeyMessage = (WPFSharp.Globalizer.GlobalizedApplication.Instance.GetResource("Credential_TimeOut_Txt")).ToString();
                    return;
                }

            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Exception is thrown on main load information event");
                PassKeyMessage = Constants.PasskeyInputValid;
            }
            finally
            {
                // Runs on every early return as well, so the busy state never stays set.
                IsBusy = false;
            }
        }

        /// <summary>
        /// async void because it is called as a UI handler; an exception from OnArticleAndSerialTextInputKeyDown is
        /// not caught here.
        /// </summary>
        public async void SubmitArticleInput()
        {
            await OnArticleAndSerialTextInputKeyDown(null);
        }

        /// <summary>
        /// Only hides the article input; awaiting the completed task does not yield.
        /// </summary>
        private async void HandleSpecialConfig()
        {
            await Task.CompletedTask;
            IsShowingArticleInput = false;
        }

        /// <summary>
        /// Same behaviour as SubmitArticleInput, passing null to the key-down handler.
        /// </summary>
        private async void ResubmitArticleInput()
        {
            await OnArticleAndSerialTextInputKeyDown(null);
        }

        /// <summary>
        /// Prepares the view model for a configuration update and then starts it.
        /// </summary>
        private async void HandleStartUpdatingConfig(StartConfigurationUpdateMessage startConfigurationUpdateMessage)
        {
            IsErasable = true;

            // Maps the definition on a thread-pool thread and blocks until it finishes.
            // GetAwaiter().GetResult() rethrows the original exception rather than an
            // AggregateException.
            SystemObservable.Configuration = Task.Run(() => configurationService.Map(startConfigurationUpdateMessage.CurrentConfigurationDefinition)).GetAwaiter().GetResult();
            // Type and Model are taken from the mapped configuration, replacing the values loaded
            // from the credentials.
            SystemObservable.Type = SystemObservable.Configuration.Type;
            SystemObservable.Model = SystemObservable.Configuration.Model;

            HasUpdate = true;
            await StartUpdatingConfig();
        }

    }
}
