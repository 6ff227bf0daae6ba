/*
 * Follows the configuration job's calls through ApiService, ConfigurationService and
 * BluetoothService, with a WebApiStandIn loaded from webapi-data.json serving the web API and a
 * SimulatedDongle answering over Bluetooth. The constructor starts the web API, points the static
 * AppSettings.ApiBaseAddress at it and builds ConfigurationService with the configuration mappings
 * only. Dispose removes the dongle and stops both. Answers collects the dongle's replies per item
 * and signals when a chosen item arrives, and Within bounds each wait with a timeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.Configuration;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Bluetooth;
using Branelia.DiagnosticTool.Bluetooth.Enums;
using Branelia.DiagnosticTool.Bluetooth.Model;
using Branelia.DiagnosticTool.Desktop;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Desktop.ViewModels.Configuration;
using Branelia.DiagnosticTool.Stubs;
using BluetoothStandIn;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Configuration
{
    /// <summary>
    /// The configuration job (ConfigurationViewModel) through the services it calls, in its order:
    /// ApiService and ConfigurationService against the web API stand-in, BluetoothService against a
    /// simulated dongle.
    /// </summary>
    public class ConfigurationJobTests : IDisposable
    {
        private const string Mac = "C0:FF:EE:AB:CD:12";
        private readonly WebApiStandIn standIn = new WebApiStandIn("webapi-data.json");
        private readonly SimulatedDongle dongle = new SimulatedDongle("0077HLM", Mac, "DNG-0077", "2.3.0");
        private readonly BluetoothService bluetoothService = new BluetoothService();
        private readonly ApiService apiService;
        private readonly ConfigurationService configurationService;

        public ConfigurationJobTests()
        {
            standIn.Start();
            // ApiBaseAddress is static; it is pointed at the web API started for this instance
            // before ApiService is built.
            AppSettings.ApiBaseAddress = standIn.BaseUrl;
            apiService = new ApiService(new SessionData());
            var mapperConfiguration = new MapperConfigurationExpression();
            // The program's configuration maps; the whole registrar also maps types that need WPF.
            typeof(AutoMapperRegistrar).GetMethod("RegisterConfigurationMappings", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { mapperConfiguration });
            configurationService = new ConfigurationService(apiService, new MapperConfiguration(mapperConfiguration).CreateMapper());
            SimulatedRadio.Add(dongle);
        }

        public void Dispose()
        {
            SimulatedRadio.Remove(dongle);
            apiService.Dispose();
            standIn.Dispose();
        }

        private static async Task<T> Within<T>(TaskCompletionSource<T> source, int seconds = 30)
        {
            // Fails when the timeout wins, so Result is read only from a completed task.
            Assert.Same(source.Task, await Task.WhenAny(source.Task, Task.Delay(TimeSpan.FromSeconds(seconds))));
            return source.Task.Result;
        }

        /// <summary>The dongle's answers to Get and Action messages (OnRead), per item.</summary>
        private Dictionary<Data.Item, Msg> Answers(Data.Item last, TaskCompletionSource<bool> done)
        {
            var answers = new Dictionary<Data.Item, Msg>();
            // Every call adds another handler that stays subscribed, so earlier dictionaries keep
            // filling, and a later answer for the same item replaces the earlier one.
            bluetoothService.OnRead += (s, e) =>
            {
                var message = ((BluetoothMessageEventArgs)e).Message;
                // Answers may arrive on other threads, so the lock guards the dictionary.
                lock (answers) answers[message.Datas.Single().item] = message;
                if (message.Datas.Single().item == last) done.TrySetResult(true);
            };
            return answers;
        }

        [Fact]
        public async Task GetConfiguration_gives_the_held_configuration_and_the_empty_one_otherwise()
        {
            ConfigurationObservable configuration = await configurationService.GetConfiguration("200456", "02");

            Assert.Equal("C-400", configuration.Model);
            Assert.Equal(1, configuration.Device.Id);
            Assert.Equal("2.4.0", configuration.Device.DongleFirmwareVersion.SwVersion);
            Assert.Equal(new[] { "720", "C-400" }, configuration.Device.Parameters.Select(x => x.Value));
            Assert.Equal(PatternType.String16, configuration.Device.Parameters[1].Pattern);

            // Revision 99 has no configuration, and the result is an empty object with a null
            // Device and ArticleNumber, not an exception.
            ConfigurationObservable none = await configurationService.GetConfiguration("200456", "99");
            Assert.Null(none.Device);
            Assert.Null(none.ArticleNumber);
        }

        [Fact]
        public async Task A_new_tool_is_registered_and_its_identity_written_to_the_dongle_is_read_back()
        {
            // CheckRescueToolExist throws an ApiException with status 404 when no tool has that
            // serial, which shows 0002 is free before it is created.
            var free = await Assert.ThrowsAsync<ApiException<RemoteServiceErrorResponse>>(() => apiService.CheckRescueToolExist("200456", "0002"));
            Assert.Equal(404, free.StatusCode);
            await apiService.CreateRescueTool(new CreateUpdateRescueToolDto { ArticleNumber = "200456", RevisionNumber = "02", SerialNumber = "0002" });
            Assert.Equal("0002", (await apiService.CheckRescueToolExist("200456", "0002")).SerialNumber);
            // The mutation moves the tool from serial 0002 to 0003, and afterwards only 0003 is
            // found.
            await apiService.CreateArticleRevisionSerialMutationAsync(new CreateUpdateArticleRevisionSerialMutationDto
            {
                OldArticleNumber = "200456", OldRevisionNumber = "02", OldSerialNumber = "0002",
                NewArticleNumber = "200456", NewRevisionNumber = "02", NewSerialNumber = "0003",
            });
            Assert.NotNull(await apiService.CheckRescueToolExist("200456", "0003"));
            await Assert.ThrowsAsync<ApiException<RemoteServiceErrorResponse>>(() => apiService.CheckRescueToolExist("200456", "0002"));

            var configuration = await configurationService.GetConfiguration("200456", "02");
            Assert.True(await bluetoothService.PairToDevicesMacAddressAsync(Mac));
            // The identity written carries the configuration's Device Id, Model and Type alongside
            // the new serial.
            Assert.True(await bluetoothService.TryWriteCredentials(new Credentials
            {
                ArticleNumber = "200456", RevisionNumber = "02", SerialNumber = "0003",
                DeviceId = (uint?)configuration.Device.Id, Model = configuration.Model, Type = configuration.Type, EscSerialNumber = "ESC-5",
            }));

            // RunContinuationsAsynchronously keeps the test's continuation from running inside the
            // OnRead handler that completes the task.
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The configuration key's answer marks loading as complete.
            var answers = Answers(Data.Item.SettingConfigurationKey, done);
            Assert.True(await bluetoothService.InitCredentialLoading());
            await Within(done);
            Assert.Equal("0003", answers[Data.Item.SettingToolSerial].Datas[0].Variant.Str);
            Assert.Equal("C-400", answers[Data.Item.SettingToolModelName].Datas[0].Variant.Str);
            // Read with the credentials, not under the sequence number of a configuration key update.
            Assert.NotEqual((uint)MessageContext.GetUpdatedConfigurationKey, answers[Data.Item.SettingConfigurationKey].Seqnum);
            // The key read back equals the configuration's Device Id that was written.
            Assert.Equal(configuration.Device.Id, answers[Data.Item.SettingConfigurationKey].Datas[0].Variant.I);
        }

        [Fact]
        public async Task Written_parameters_are_confirmed_by_the_dongle_and_the_saved_configuration_key_is_read_back()
        {
            var device = (await configurationService.GetConfiguration("200456", "02")).Device;
            Assert.True(await bluetoothService.PairToDevicesMacAddressAsync(Mac));

            // As FlashConfigurationDevice: the configuration key cleared, then one Set per parameter.
            await bluetoothService.SendMessageAsync(bluetoothService.GetMessage(Msg.Cmd.Set, bluetoothService.GetData(Data.Item.SettingConfigurationKey, new Variant { I = 0 })));
            foreach (var parameter in device.Parameters)
            {
                var variant = parameter.Pattern == PatternType.Int ? new Variant { I = int.Parse(parameter.Value) } : new Variant { Str = parameter.Value };
                Assert.True(await bluetoothService.SendMessageAsync(bluetoothService.GetMessage(Msg.Cmd.Set, bluetoothService.GetData((Data.Item)parameter.Index, variant))));
            }

            // As CheckSlaveUpdate: each parameter requested; the answer confirms its value. The read
            // handler that takes the last answer saves the configuration under the device's id and
            // waits for the dongle to confirm it (BluetoothService_ConfigurationKeyRead).
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The answer for the last parameter completes done.
            var answers = Answers((Data.Item)device.Parameters.Last().Index, done);
            var saved = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // An async handler, so the try/catch moves any exception into saved, where the await
            // reports it instead of letting it escape the event.
            bluetoothService.OnRead += async (s, e) =>
            {
                if (((BluetoothMessageEventArgs)e).Message.Datas.Single().item != (Data.Item)device.Parameters.Last().Index)
                    return;
                // The finalise message uses the device's Id, and its result, whether the dongle
                // confirmed, completes saved.
                try { saved.TrySetResult(await bluetoothService.SendConfigurationFinalizeMessage((uint)device.Id)); }
                catch (Exception error) { saved.TrySetException(error); }
            };
            foreach (var parameter in device.Parameters)
                await bluetoothService.SendMessageAsync(bluetoothService.GetMessage(Msg.Cmd.Get, bluetoothService.GetData((Data.Item)parameter.Index)));
            await Within(done);
            // The values written above come back: 720 as an int and C-400 as a string.
            Assert.Equal(720, answers[(Data.Item)device.Parameters[0].Index].Datas[0].Variant.I);
            Assert.Equal("C-400", answers[(Data.Item)device.Parameters[1].Index].Datas[0].Variant.Str);
            Assert.True(await Within(saved));

            // The view model then waits to read the saved key back under the sequence number of a
            // configuration key update.
            done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            answers = Answers(Data.Item.SettingConfigurationKey, done);
            // The answer to this request carries the configuration key update's sequence number,
            // unlike the read during credential loading.
            await bluetoothService.GetUpdatedConfigurationKey();
            await Within(done);
            Assert.Equal((uint)MessageContext.GetUpdatedConfigurationKey, answers[Data.Item.SettingConfigurationKey].Seqnum);
            Assert.Equal(device.Id, answers[Data.Item.SettingConfigurationKey].Datas[0].Variant.I);
        }

        [Fact]
        public async Task Dongle_firmware_differing_from_the_configuration_is_updated_to_it()
        {
            var device = (await configurationService.GetConfiguration("200456", "02")).Device;
            // The web API's file for the configuration's dongle firmware: an image whose header
            // carries its version.
            var image = new byte[700];
            // The same header value as the other firmware test, with bytes 20 and 21 set to 2 and
            // 4 and byte 22 left at 0, so the dongle should report 2.4.0 afterwards.
            BitConverter.GetBytes(0x96f3b83d).CopyTo(image, 0);
            image[20] = 2; image[21] = 4;
            // Stored under the file name that DownloadFirmware fetches for this firmware's Id.
            standIn.Data.Files[$"firmware-{device.DongleFirmwareVersion.Id}.bin"] = image;

            var firmwareRead = new List<string>();
            // Records every version read, so Last is the most recent one.
            bluetoothService.OnBluetoothFirmwareRead += (s, e) => firmwareRead.Add(((FirmwareEventArgs)e).FirmwareVersion);
            Assert.True(await bluetoothService.PairToDevicesMacAddressAsync(Mac));
            // The dongle starts at 2.3.0, so the version read on pairing differs from the
            // configuration's.
            Assert.NotEqual(device.DongleFirmwareVersion.SwVersion, firmwareRead.Last());

            var finished = new TaskCompletionSource<bool>();
            bluetoothService.BluetoothFirmwareService.OnUpdateError += (s, e) => finished.TrySetResult(false);
            bluetoothService.BluetoothFirmwareService.OnFinishUpdate += (s, e) => finished.TrySetResult(true);
            // The downloaded stream goes straight into the update, and the outcome comes through
            // the two events.
            await bluetoothService.BluetoothFirmwareService.InitializeFirmwareUpdate(await apiService.DownloadFirmware(device.DongleFirmwareVersion));

            Assert.True(await Within(finished, 90));
            Assert.Equal("2.4.0", dongle.FirmwareVersion);
            // A firmware read after the update must report the configuration's version.
            Assert.Equal(device.DongleFirmwareVersion.SwVersion, firmwareRead.Last());
        }
    }
}
