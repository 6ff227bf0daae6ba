/*
 * Drives RescueToolService end to end over the HDQ adapter script, with a fresh adapter process
 * and service in each test. The tests check presence messages, subscribed tool and battery values,
 * structured frames decoded field by field, a write command sent while the worker is paused, Stop
 * on a paused worker, and answers retried after a bad CRC. Values arrive through the MvvmLight
 * default Messenger, so every wait registers a recipient and unregisters it afterwards; otherwise
 * later tests would still run stale handlers. Receive is also called from other test classes.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.Messages;
using Branelia.DiagnosticTool.HDQ.ToolCommands;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.HDQ
{
    /// <summary>
    /// RescueToolService as the desktop uses it, against the adapter stand-in (stubs/hdq/state.json).
    /// One collection: the adapter's port is a process-wide setting.
    /// </summary>
    [Collection("HDQ adapter")]
    public class RescueToolServiceTests
    {
        /// <summary>
        /// This is the bound for every wait in this class: the TryTake in Receive and the deadlines
        /// of the polling loops.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Subscribes T for one delivery to a fresh token and waits for its ToolDataMessage.
        /// </summary>
        internal static T Receive<T>(RescueToolService service) where T : IToolModel
        {
            // A fresh token means this handler sees only messages sent for this subscription, not
            // those of other subscriptions still running.
            var token = Guid.NewGuid();
            var received = new BlockingCollection<IToolModel>();
            // The collection itself is the recipient, so the Unregister in finally removes exactly
            // this handler and nothing else.
            Messenger.Default.Register<ToolDataMessage>(received, token, m => received.Add(m.Data));
            try
            {
                // The handler is registered before subscribing, so the first delivery cannot slip
                // past it.
                service.Subscribe<T>(0, token, 1);
                Assert.True(received.TryTake(out var data, Timeout), typeof(T).Name + " not delivered");
                // Assert.IsType both checks and casts; any other model type under this token fails
                // the test.
                return Assert.IsType<T>(data);
            }
            finally
            {
                Messenger.Default.Unregister(received);
            }
        }

        [Fact]
        public void WorkerReportsAdapterToolAndBatteryPresent()
        {
            // A concurrent dictionary is used because the handler may run on the service's thread
            // while this thread reads the entries.
            var present = new ConcurrentDictionary<string, bool>();
            var recipient = new object();
            // Only the last state per tool name is kept; a later message overwrites an earlier
            // one.
            Messenger.Default.Register<ToolPresenceChangedMessage>(recipient, m => present[m.ToolName] = m.IsPresent);
            using (new HDQStandIn())
            using (var service = HDQStandIn.CreateService())
            {
                service.Start();
                var until = DateTime.Now + Timeout;
                // The loop waits for tool and battery only, and gives up at the deadline. The
                // interface entry is not waited for; it is checked after the loop.
                while (DateTime.Now < until && !(present.TryGetValue(ToolNames.RescueTool, out var tool) && tool
                    && present.TryGetValue(ToolNames.Battery, out var battery) && battery))
                {
                    Thread.Sleep(50);
                }
                Messenger.Default.Unregister(recipient);
                // The indexer throws KeyNotFoundException if no message came for a name, so a
                // missing report fails the test as well as a false one.
                Assert.True(present["HDQ interface (COM port)"]);
                Assert.True(present[ToolNames.RescueTool]);
                Assert.True(present[ToolNames.Battery]);
            }
        }

        [Fact]
        public void SubscriptionsDeliverToolAndBatteryValues()
        {
            using (new HDQStandIn())
            using (var service = HDQStandIn.CreateService())
            {
                service.Start();
                var tool = Receive<RescueToolData>(service);
                // The expected numbers are those held in stubs/hdq/state.json; each property
                // checks its own offset and scaling.
                Assert.Equal(420, tool.Power);
                Assert.Equal(3200, tool.RPM);
                Assert.Equal(1, tool.Sector);
                Assert.Equal(100, tool.PerformanceLevel);
                Assert.Equal(28.0, tool.Voltage);
                // The cast makes Assert.Equal compare as short, the property's type, rather than
                // as int.
                Assert.Equal((short)2049, tool.HandleLight);

                var battery = Receive<BatteryData>(service);
                Assert.Equal(298.0, battery.Temperature);
                Assert.Equal(85.0, battery.AbsoluteStateOfCharge);
                Assert.Equal(96, battery.StateOfHealth);
            }
        }

        [Fact]
        public void StructuredDataIsDecodedFieldByField()
        {
            using (new HDQStandIn())
            using (var service = HDQStandIn.CreateService())
            {
                service.Start();
                // Extended frame of 320 bytes; one field holds a DLE byte, so the frame is stuffed.
                var logging = Receive<RescueToolLoggingData>(service);
                Assert.Equal("SN-0001234", logging.SerialNumber);
                Assert.Equal(42u, logging.Data.SwitchToHighSpeedCount);
                Assert.Equal(36000u, logging.Data.TimeSpeedLow);
                Assert.Equal((ushort)16, logging.Data.TemperatureMotorDerateCount);
                // Index 0 of one log and index 1 of another check that array elements are read at
                // their own offsets, not only the first one.
                Assert.Equal(600u, logging.Data.OldPowerLog[0].RunningTime);
                Assert.Equal(9u, logging.Data.OldPowerLog[0].Count);
                Assert.Equal(4u, logging.Data.PowerLog[1].RunningTime);
                Assert.Equal(900u, logging.Data.PressureLog[0].RunningTime);
                Assert.Equal((ushort)311, logging.Data.SwitchOnCount);

                // The error log: event count, then one extended frame per event.
                var errorLogs = Receive<RescueToolErrorLogsData>(service);
                Assert.Equal("2026-06-01 10:00:00", errorLogs.HipTimestamp);
                Assert.Equal(2, errorLogs.Errors.Length);
                // A negative expected value shows that TBridge is decoded as a signed number.
                Assert.Equal(-201410, errorLogs.Errors[0].TBridge);
                Assert.Equal(11828021u, errorLogs.Errors[0].PressureOil);
                Assert.Equal(123456u, errorLogs.Errors[0].Timestamp);
                Assert.Equal(2u, errorLogs.Errors[1].Index);

                // PreChargeShort is a 32-bit counter.
                var batteryLogging = Receive<BatteryLoggingData>(service);
                Assert.Equal((ushort)2, batteryLogging.Errorcounter.UnderVoltage);
                // 70000 is above 65535, the ushort maximum, so only a read of all 32 bits gives
                // this value.
                Assert.Equal(70000u, batteryLogging.Errorcounter.PreChargeShort);
            }
        }

        [Fact]
        public void WrittenArticleNumberIsReadBack()
        {
            using (new HDQStandIn())
            using (var service = HDQStandIn.CreateService())
            {
                service.Start();
                Assert.Equal("ART-100200", Receive<RescueToolCharacteristics>(service).ArticleNumber);

                // Pause only asks the worker to stop. The command is sent once IsWorkerPaused
                // turns true.
                service.Pause();
                while (!service.IsWorkerPaused)
                {
                    Thread.Sleep(30);
                }
                // SendCommand returns the adapter's answer to the command, here the article number
                // it has just stored.
                Assert.Equal("ART-777", service.SendCommand(new SetArticleNumberCommand("ART-777")));
                service.Resume();

                // A new subscription after Resume reads the changed value back from the adapter's
                // state.
                Assert.Equal("ART-777", Receive<RescueToolCharacteristics>(service).ArticleNumber);
            }
        }

        [Fact]
        public void StopEndsAPausedWorker()
        {
            using (new HDQStandIn())
            using (var service = HDQStandIn.CreateService())
            {
                // The private worker field is read by reflection to watch IsBusy. If the field is
                // renamed, GetField returns null and this line throws.
                var worker = (BackgroundWorker)typeof(RescueToolService)
                    .GetField("worker", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
                service.Start();
                service.Pause();
                while (!service.IsWorkerPaused)
                {
                    Thread.Sleep(30);
                }
                // Stop has to release the worker from its paused state; the loop waits until
                // IsBusy clears or the timeout passes.
                service.Stop();
                var until = DateTime.Now + Timeout;
                while (DateTime.Now < until && worker.IsBusy)
                {
                    Thread.Sleep(50);
                }
                Assert.False(worker.IsBusy, "the paused worker did not end");
            }
        }

        [Fact]
        public void AnswerWithBadCRCIsRetriedAndNeverTaken()
        {
            // TOil's first two answers are spoilt, TBridge's all of them.
            using (new HDQStandIn("--corrupt=TOil=2 --corrupt=TBridge=1000"))
            using (var service = HDQStandIn.CreateService())
            {
                // Start is not called, and the values are fetched straight through the service.
                var temperatures = service.FetchValuesDirectly<RescueToolTemperatureData>();
                // The oil temperature still arrives after two corrupted answers, so at least three
                // attempts are made. The bridge temperature stays 0.0 because no answer ever
                // passes the CRC check and no value is taken.
                Assert.Equal(35.0, temperatures.OilTemperature);
                Assert.Equal(0.0, temperatures.BridgeTemperature);
                Assert.Equal(45.0, temperatures.MotoreTemperature);
            }
        }
    }
}
