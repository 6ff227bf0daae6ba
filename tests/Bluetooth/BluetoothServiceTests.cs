/*
 * Drives BluetoothService end to end against a SimulatedDongle registered with SimulatedRadio and
 * a TokenService on a loopback port. The tests cover scanning, pairing, authorisation, writing and
 * reading credentials, and both firmware update paths. Each test instance builds its own dongle,
 * token service and service. The constructor registers them and writes the engineer token to the
 * data folder, and Dispose undoes all three. Results that arrive through events are caught in
 * TaskCompletionSource objects and awaited through Within, so a reply that never comes fails the
 * test after a timeout instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Branelia.DiagnosticTool.Bluetooth;
using Branelia.DiagnosticTool.Bluetooth.BluetoothFirmware.Model;
using Branelia.DiagnosticTool.Bluetooth.EscFirmware.Model;
using Branelia.DiagnosticTool.Bluetooth.Model;
using Branelia.DiagnosticTool.Essentials;
using BluetoothStandIn;
using Newtonsoft.Json;
using TokenServiceStandIn;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Bluetooth
{
    /// <summary>BluetoothService and the firmware services against the simulated dongle.</summary>
    /// <remarks>The token file lies in the data folder, which TestDataFolder moves: one collection.</remarks>
    [Collection(Desktop.TestDataFolder.Collection)]
    public class BluetoothServiceTests : IDisposable
    {
        /// <summary>
        /// The dongle's address in the form PairToDevicesMacAddressAsync and
        /// AuthorizeDeviceMacAddressAsync take.
        /// </summary>
        private const string Mac = "C0:FF:EE:12:34:56";
        /// <summary>
        /// Token is written to the token file and given to TokenService, and Key is given to both
        /// TokenService and the dongle, so authorisation succeeds until a test changes the dongle's
        /// key or the file.
        /// </summary>
        private const string Token = "engineer-token";
        private const string Key = "dongle-key";
        /// <summary>
        /// The name ends in HLM, so the scan must report it; the serial DNG-0042 and version 4.0.0
        /// are what the firmware read event must return after pairing.
        /// </summary>
        private readonly SimulatedDongle dongle = new SimulatedDongle("0042HLM", Mac, "DNG-0042", "4.0.0") { AuthorisationKey = Key };
        private readonly TokenService tokenService;
        /// <summary>
        /// The token file sits under the data folder root and is read when authorising; the
        /// authorisation test overwrites it and then deletes it.
        /// </summary>
        private readonly string tokenFile = Path.Combine(LocalDataProvider.GetRoot(), "token.txt");
        private readonly BluetoothService service = new BluetoothService();

        public BluetoothServiceTests()
        {
            // Port 0 lets the system pick a free loopback port; the listener is stopped at once so
            // TokenService can bind that port number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            tokenService = new TokenService(port, Token, Key);
            // TokenServiceAddress is static, so it is set anew for each test instance to reach
            // that instance's token service.
            BluetoothService.TokenServiceAddress = tokenService.Address;
            File.WriteAllText(tokenFile, Token);
            // SimulatedRadio is shared, and the dongle stays visible to scans and pairing until
            // Dispose removes it.
            SimulatedRadio.Add(dongle);
        }

        public void Dispose()
        {
            // Undoes the constructor's setup; File.Delete does not throw when a test has already
            // deleted the token file.
            SimulatedRadio.Remove(dongle);
            File.Delete(tokenFile);
            tokenService.Dispose();
        }

        /// <summary>
        /// Waits for whichever finishes first, the event's task or the delay; Assert.Same fails on
        /// timeout, so Result is read only once the task is complete and never blocks. With the
        /// default of 30, a missing reply fails the test after 30 seconds.
        /// </summary>
        private static async Task<T> Within<T>(TaskCompletionSource<T> source, int seconds = 30)
        {
            Assert.Same(source.Task, await Task.WhenAny(source.Task, Task.Delay(TimeSpan.FromSeconds(seconds))));
            return source.Task.Result;
        }

        [Fact]
        public async Task Scan_finds_the_dongles_named_HLM_and_pairing_reads_serial_and_firmware()
        {
            // A second device whose name lacks HLM, present only during the scan, so the test can
            // check that the scan leaves it out.
            var other = new SimulatedDongle("Headset", "C0:FF:EE:00:00:01", "-", "1.0");
            SimulatedRadio.Add(other);
            var found = new List<string>();
            var done = new TaskCompletionSource<BluetoothEventArgs>();
            // Handlers may run on other threads, hence the lock on found; the task completes with
            // the dongle's own arguments when its name appears.
            service.DeviceFound += (s, e) => { lock (found) found.Add(((BluetoothEventArgs)e).DeviceName); if (((BluetoothEventArgs)e).DeviceName == dongle.Name) done.TrySetResult((BluetoothEventArgs)e); };
            service.StartScanning();
            var args = await Within(done);
            // Gives further advertisements, including the other device's, time to reach the
            // handler before the scan stops, so the DoesNotContain check is meaningful.
            await Task.Delay(200);
            service.StopScanning();
            SimulatedRadio.Remove(other);
            Assert.Equal(dongle.Address, args.BluetoothAddress);
            Assert.DoesNotContain("Headset", found);

            var read = new TaskCompletionSource<FirmwareEventArgs>();
            service.OnBluetoothFirmwareRead += (s, e) => read.TrySetResult((FirmwareEventArgs)e);
            // Pairing with passkey 123456 must fail and leave the dongle unconnected, while
            // pairing by MAC succeeds and connects only that name.
            Assert.False(await service.PairDeviceAsync("123456", dongle.Address));
            Assert.False(service.IsConnectedDevice(dongle.Name));
            Assert.True(await service.PairToDevicesMacAddressAsync(Mac));
            Assert.True(service.IsConnectedDevice(dongle.Name));
            Assert.False(service.IsConnectedDevice("Headset"));
            var firmware = await Within(read);
            Assert.Equal("DNG-0042", firmware.SerialNumber);
            Assert.Equal("4.0.0", firmware.FirmwareVersion);
            // Only required not to throw once paired.
            await service.GetBluetoothDongleCredentials();

            // Disconnecting must also unpair the simulated dongle, not only clear the service's
            // connection.
            await service.Disconnect();
            Assert.False(dongle.IsPaired);
            Assert.False(service.IsConnectedDevice(dongle.Name));
        }

        [Fact]
        public async Task Authorising_sends_the_token_services_permission_and_fails_without_a_valid_token()
        {
            Assert.True(await service.PairToDevicesMacAddressAsync(Mac));
            // The handler reads the variable when the event fires, so each new
            // TaskCompletionSource assigned before an authorise call receives that call's answer.
            TaskCompletionSource<uint> answer = null;
            service.OnAuthRead += (s, e) => answer.TrySetResult(((BluetoothMessageEventArgs)e).Message.Datas.Single(x => x.item == Data.Item.ActualDongleAuthPermission).Variant.U);

            // The dongle answers as ConfigurationViewModel waits for it: 1 authenticated, 2 refused.
            answer = new TaskCompletionSource<uint>();
            Assert.True(await service.AuthorizeDeviceMacAddressAsync(Mac));
            Assert.Equal(1u, await Within(answer));
            // With a key that differs from the token service's, the call still returns true, but
            // the dongle answers 2.
            dongle.AuthorisationKey = "another dongle's key";
            answer = new TaskCompletionSource<uint>();
            Assert.True(await service.AuthorizeDeviceMacAddressAsync(Mac));
            Assert.Equal(2u, await Within(answer));

            // A token the token service does not accept makes the call itself return false.
            File.WriteAllText(tokenFile, "someone-else");
            Assert.False(await service.AuthorizeDeviceMacAddressAsync(Mac));

            File.Delete(tokenFile);
            // With no token file, an IOException or a subtype escapes the call.
            await Assert.ThrowsAnyAsync<IOException>(() => service.AuthorizeDeviceMacAddressAsync(Mac));
        }

        [Fact]
        public async Task Written_credentials_are_read_back()
        {
            Assert.True(await service.PairToDevicesMacAddressAsync(Mac));
            var credentials = new Credentials { ArticleNumber = "A-100", RevisionNumber = "R2", SerialNumber = "S-777", Model = "Spreader", EscSerialNumber = "E-9", DeviceId = 17 };
            Assert.True(await service.TryWriteCredentials(credentials));

            // Each answer kept in the service's credentials, as ConfigurationViewModel.UpdateCredentials does.
            var configurationKey = new TaskCompletionSource<bool>();
            // Completion is tied to SettingConfigurationKey; the other items must have been stored
            // by the time that answer arrives.
            service.OnRead += (s, e) =>
            {
                var data = ((BluetoothMessageEventArgs)e).Message.Datas.Single();
                switch (data.item)
                {
                    case Data.Item.SettingToolArticle: service.Credentials.ArticleNumber = data.Variant.Str; break;
                    case Data.Item.SettingEscSerialNumber: service.Credentials.EscSerialNumber = data.Variant.Str; break;
                    case Data.Item.SettingToolRevision: service.Credentials.RevisionNumber = data.Variant.Str; break;
                    case Data.Item.SettingToolModelName: service.Credentials.Model = data.Variant.Str; break;
                    case Data.Item.SettingToolSerial: service.Credentials.SerialNumber = data.Variant.Str; break;
                    case Data.Item.SettingConfigurationKey:
                        service.Credentials.DeviceId = (uint)data.Variant.I;
                        configurationKey.TrySetResult(true);
                        break;
                }
            };
            Assert.True(await service.InitCredentialLoading());
            await Within(configurationKey);

            // The copy ConfigurationViewModel.LoadCredentials hands to the page.
            var copy = JsonConvert.DeserializeObject<Credentials>(JsonConvert.SerializeObject(service.Credentials));
            // The JSON round trip must keep every field, including the nullable DeviceId, and
            // IsPopulated must hold on the copy.
            Assert.True(copy.IsPopulated);
            Assert.Equal(("A-100", "R2", "S-777", "Spreader", "E-9", (uint?)17),
                (copy.ArticleNumber, copy.RevisionNumber, copy.SerialNumber, copy.Model, copy.EscSerialNumber, copy.DeviceId));
        }

        [Fact]
        public async Task Dongle_firmware_update_uploads_the_image_resets_and_confirms_it()
        {
            // Paired as a scanned device is: the reset handler pairs again with the same passkey.
            // Replies come in notifications of 20 bytes (the smallest link), the image list in several.
            dongle.NotificationSize = 20;
            Assert.True(await service.PairDeviceByBluetoothAddress(dongle.Address));
            var firmware = service.BluetoothFirmwareService;
            // A seeded Random gives the same 1234 bytes on every run. The first four bytes are
            // then replaced by a fixed header value, and bytes 20 to 23 by 4, 1, 2, 0, which the
            // test later expects the dongle to report as 4.1.2.
            var image = new byte[1234];
            new Random(1).NextBytes(image);
            BitConverter.GetBytes(0x96f3b83d).CopyTo(image, 0);
            image[20] = 4; image[21] = 1; image[22] = 2; image[23] = 0;
            var progress = new List<BluetoothFirmwareProgressEventArgs>();
            var finished = new TaskCompletionSource<bool>();
            firmware.OnProgressUpdate += (s, e) => progress.Add((BluetoothFirmwareProgressEventArgs)e);
            // Either event completes the task, so an update error fails the assertion instead of
            // waiting for the timeout.
            firmware.OnUpdateError += (s, e) => finished.TrySetResult(false);
            firmware.OnFinishUpdate += (s, e) => finished.TrySetResult(true);

            // The outcome is reported only through the events wired above.
            await firmware.InitializeFirmwareUpdate(new MemoryStream(image));

            // The longer wait covers the upload, the reset and pairing again.
            Assert.True(await Within(finished, 90));
            // Progress counts bytes sent. Range(2, 6) gives 2 to 7, and times 200 gives 400, 600,
            // 800, 1000, 1200 and 1400; the last is capped at the image size. The expected reports
            // are therefore 400 through 1200 and then 1234, with none at 200.
            Assert.Equal(Enumerable.Range(2, 6).Select(x => Math.Min(x * 200, 1234)), progress.Select(x => x.Progress));
            Assert.All(progress, x => Assert.Equal(1234, x.Total));
            Assert.Equal("4.1.2", dongle.FirmwareVersion);

            // The boot button path reports its success.
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, image);
            // Takes a file path with a null first argument and must report success on the dongle
            // it has just updated.
            Assert.True(await firmware.LoadBluetoothFirmwareAsync(null, file));
            File.Delete(file);
        }

        [Fact]
        public async Task Esc_firmware_update_sends_every_line_and_rejects_a_file_without_S0()
        {
            Assert.True(await service.PairToDevicesMacAddressAsync(Mac));
            var esc = service.EscFirmwareService;
            var error = new TaskCompletionSource<EscFirmwareStatusEventArgs>();
            var reset = new TaskCompletionSource<EscFirmwareStatusEventArgs>();
            var progress = new List<int>();
            esc.OnUpdateError += (s, e) => error.TrySetResult((EscFirmwareStatusEventArgs)e);
            esc.OnReset += (s, e) => reset.TrySetResult((EscFirmwareStatusEventArgs)e);
            esc.OnProgressUpdate += (s, e) => progress.Add(((EscFirmwareProgressEventArgs)e).Progress);
            // A header line, two data lines and a closing line; the first is the S0 line whose
            // absence is tested below.
            string[] lines = { "S00600004844521B", "S2080000000102030405EA", "S2080000080607080900D5", "S804000000FB" };

            // The file is split on newlines, and the version passed here comes back in the reset
            // event.
            await esc.InitializeFirmwareUpdate(new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\n", lines))), "7.1");

            Assert.Equal("7.1", (await Within(reset)).Version);
            // Every line reaches the dongle in file order, followed by the start command go.
            Assert.Equal(lines.Concat(new[] { "go" }), dongle.EscLines);
            // One progress report per line after the first, giving its 1-based position: four
            // lines give 2, 3, 4.
            Assert.Equal(new[] { 2, 3, 4 }, progress);
            Assert.False(error.Task.IsCompleted);

            dongle.EscLines.Clear();
            // Without the S0 header the update is refused with the remark integrity check, and
            // nothing reaches the dongle.
            await esc.InitializeFirmwareUpdate(new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\n", lines.Skip(1)))), "7.2");
            Assert.Equal("integrity check", (await Within(error)).Remark);
            Assert.Empty(dongle.EscLines);

            // A file of only the header is refused too, before anything is erased.
            error = new TaskCompletionSource<EscFirmwareStatusEventArgs>();
            await esc.InitializeFirmwareUpdate(new MemoryStream(Encoding.ASCII.GetBytes(lines[0])), "7.3");
            Assert.Equal("integrity check", (await Within(error)).Remark);
            Assert.Empty(dongle.EscLines);
        }

        [Fact]
        public async Task Esc_firmware_sends_a_counted_chunk_resends_a_refused_erase_and_stops_on_too_many_refusals_or_a_failed_write()
        {
            Assert.True(await service.PairToDevicesMacAddressAsync(Mac));
            var esc = service.EscFirmwareService;
            var error = new TaskCompletionSource<EscFirmwareStatusEventArgs>();
            var reset = new TaskCompletionSource<EscFirmwareStatusEventArgs>();
            var progress = new List<int>();
            // Counts OnEraseUpdate events across every update in this test.
            int erased = 0;
            bool disconnectBeforeGo = false;
            string[] lines = { "S00600004844521B", "S2080000000102030405EA", "S804000000FB" };
            esc.OnUpdateError += (s, e) => error.TrySetResult((EscFirmwareStatusEventArgs)e);
            esc.OnReset += (s, e) => reset.TrySetResult((EscFirmwareStatusEventArgs)e);
            esc.OnEraseUpdate += (s, e) => erased++;
            esc.OnProgressUpdate += (s, e) =>
            {
                progress.Add(((EscFirmwareProgressEventArgs)e).Progress);
                // When disconnectBeforeGo is set, the handler disconnects on the last line's
                // report (position equal to lines.Length, 3), so the dongle is gone before go.
                // Wait blocks inside the handler until the disconnect completes.
                if (disconnectBeforeGo && progress.Last() == lines.Length)
                    service.Disconnect().Wait();
            };
            // Each call sends the same three lines under a new version.
            Func<string, Task> update = version => esc.InitializeFirmwareUpdate(new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\n", lines))), version);

            // The chunk path: the counter starts at 1, each 13-byte piece follows its offset and
            // carries the file's bytes, padded with 0xff.
            Func<byte[], IEnumerable<byte>> data = c => Enumerable.Range(0, (c.Length - 3) / 14).SelectMany(p => c.Skip(17 + 14 * p).Take(13));
            var file = Path.GetTempFileName();
            var image = Enumerable.Range(1, 30).Select(x => (byte)x).ToArray();
            File.WriteAllBytes(file, image);
            await esc.LoadEscFirmwareAsync(null, file);
            var chunk = dongle.EscWrites.Single();
            // The first 16 bytes are the counter followed by 15 zeros, ahead of the first piece's
            // offset byte.
            Assert.Equal(new byte[] { 1 }.Concat(new byte[15]), chunk.Take(16));
            Assert.Equal(new byte[] { 0, 13, 26 }, new[] { chunk[16], chunk[30], chunk[44] });
            Assert.Equal(58, chunk.Length);
            // The 30 file bytes plus 9 bytes of 0xff fill the 39 data bytes of three 13-byte
            // pieces.
            Assert.Equal(image.Concat(Enumerable.Repeat((byte)0xff, 9)), data(chunk));

            // A file larger than a chunk goes out whole, in counted chunks of 496 bytes.
            var large = Enumerable.Range(0, 1000).Select(x => (byte)(x * 7)).ToArray();
            File.WriteAllBytes(file, large);
            await esc.LoadEscFirmwareAsync(null, file);
            var chunks = dongle.EscWrites.Skip(1).ToList();
            // Counters 2, 3, 4 follow the first chunk's 1, so the counter carries over between
            // LoadEscFirmwareAsync calls on the same service.
            Assert.Equal(new byte[] { 2, 3, 4 }, chunks.Select(x => x[0]));
            // 1000 file bytes plus 488 bytes of padding make 1488, three chunks of 496.
            Assert.Equal(large.Concat(Enumerable.Repeat((byte)0xff, 488)), chunks.SelectMany(data));
            // Starts the line record empty for the update that follows.
            dongle.EscLines.Clear();

            // The erase request refused once is sent again and erases once.
            dongle.EscRefusals = 1;
            await update("7.1");
            Assert.Equal("7.1", (await Within(reset)).Version);
            // The refused header is sent again before the rest, so it appears twice, while the
            // erase happens once.
            Assert.Equal(new[] { lines[0] }.Concat(lines).Concat(new[] { "go" }), dongle.EscLines);
            Assert.Equal(1, erased);
            // The list holds only this update's reports, because the chunk loads above raised
            // none.
            Assert.Equal(new[] { 2, 3 }, progress);

            // Eleven refusals of one line: one error, and no twelfth try.
            dongle.EscLines.Clear();
            dongle.EscRefusals = 11;
            await update("7.2");
            Assert.Equal("Max amount of attempts has been reached.", (await Within(error)).Remark);
            // Gives a twelfth send time to show up before the line record is checked.
            await Task.Delay(500);
            // Exactly eleven sends of the header, and nothing after them.
            Assert.Equal(Enumerable.Repeat(lines[0], 11), dongle.EscLines);

            // The dongle gone before "go", then before the erase or a chunk: each failed write is an error.
            error = new TaskCompletionSource<EscFirmwareStatusEventArgs>();
            disconnectBeforeGo = true;
            await update("7.3");
            // The disconnect in the progress handler makes the write of go fail.
            Assert.Equal("Failed sending start command.", (await Within(error)).Remark);
            error = new TaskCompletionSource<EscFirmwareStatusEventArgs>();
            // The dongle is still disconnected, so the erase or the first write fails with the
            // remark firmware upload.
            await update("7.4");
            Assert.Equal("firmware upload", (await Within(error)).Remark);
            // When disconnected, the chunk path throws instead of raising an error event.
            await Assert.ThrowsAnyAsync<Exception>(() => esc.LoadEscFirmwareAsync(null, file));
            File.Delete(file);
        }
    }
}
