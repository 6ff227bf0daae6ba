using System;
using System.Threading;
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.ToolCommands;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.Tests.HDQ;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Inspection
{
    /// <summary>
    /// What a finalised HIP writes to the tool, as HIPMainViewModel.WriteHIPDate and ResetErrorLog send
    /// it through the running HDQ worker, read back from the adapter stand-in (stubs/hdq/state.json).
    /// </summary>
    [Collection("HDQ adapter")]
    public class HIPDateTests
    {
        /// <summary>Pause, wait for the worker, send, resume: the view model's sequence.</summary>
        private static void SendPaused<T>(RescueToolService service, IToolCommand<T> command)
        {
            service.Pause();
            while (!service.IsWorkerPaused)
            {
                Thread.Sleep(30);
            }
            try
            {
                service.SendCommand(command);
            }
            finally
            {
                service.Resume();
            }
        }

        [Fact]
        public void FinaliseWritesTheHIPDateAndTheEngineerResetsTheErrorLog()
        {
            using (new HDQStandIn())
            using (var service = HDQStandIn.CreateService())
            {
                service.Start();
                var validateDate = new DateTimeOffset(2026, 12, 1, 10, 30, 0, TimeSpan.FromHours(1));

                SendPaused(service, new SetTimestampOfHIPCommand(validateDate.UtcDateTime));
                var logs = RescueToolServiceTests.Receive<RescueToolErrorLogsData>(service);
                Assert.Equal("2026-12-01 09:30:00", logs.HipTimestamp);
                Assert.Equal(2, logs.Errors.Length);

                SendPaused(service, new ResetErrorLogCommand());
                // An empty log is left unset; the HIP date stays.
                logs = RescueToolServiceTests.Receive<RescueToolErrorLogsData>(service);
                Assert.Null(logs.Errors);
                Assert.Equal("2026-12-01 09:30:00", logs.HipTimestamp);
            }
        }
    }
}
