using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.Configuration;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Essentials;
using Branelia.DiagnosticTool.HIP.Model;
using Branelia.DiagnosticTool.Stubs;
using Branelia.DiagnosticTool.Tests.Desktop;
using Serilog;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Synchronisation
{
    /// <summary>
    /// The background synchronisation: passes of SynchronisationService's timer handler over a fresh
    /// database, against the web API stand-in on a free loopback port.
    /// </summary>
    [Collection(TestDataFolder.Collection)]
    public class SynchronisationTests : IDisposable
    {
        private const string Article = "200456";
        private const string Serial = "0001";

        private readonly TestDataFolder folder = new TestDataFolder();
        /// <summary>
        /// Captured so Dispose can restore the global logger, which the first test replaces with
        /// one writing to the SQLite database.
        /// </summary>
        private readonly ILogger previousLogger = Log.Logger;
        private readonly SessionData sessionData = new SessionData();
        private readonly ApiService apiService;
        private readonly HIPService hipService;
        private readonly ToolCheckService toolCheckService;
        private readonly SynchronisationService synchronisationService;
        private WebApiStandIn standIn = new WebApiStandIn("webapi-data.json");

        public SynchronisationTests()
        {
            standIn.Start();
            AppSettings.ApiBaseAddress = standIn.BaseUrl;

            var configuration = new MapperConfigurationExpression();
            AutoMapperRegistrar.Register(configuration);
            var mapper = new MapperConfiguration(configuration).CreateMapper();
            apiService = new ApiService(sessionData);
            hipService = new HIPService(mapper, sessionData, apiService);
            toolCheckService = new ToolCheckService(mapper, apiService, sessionData);
            synchronisationService = new SynchronisationService(apiService, new LogService(mapper, apiService, sessionData), sessionData,
                hipService, new DiagnosticDataService(mapper, apiService, sessionData, new DatabaseHelper()), toolCheckService);
            // The test runs the passes itself.
            synchronisationService.StopSynchronisationTimer();
        }

        public void Dispose()
        {
            // CloseAndFlush disposes the SQLite sink before the data folder is disposed below.
            Log.CloseAndFlush();
            Log.Logger = previousLogger;
            apiService.Dispose();
            standIn.Dispose();
            folder.Dispose();
        }

        [Fact]
        public async Task APassSendsEachStoredRowOnceAndMarksItSent()
        {
            await StoreOneRowOfEachKind();
            // A fresh GUID makes the log message written below identifiable among every other log
            // row.
            var tool = Guid.NewGuid();
            // The program's Serilog configuration (App.OnStartup).
            Log.Logger = new LoggerConfiguration()
                .WriteTo.SQLite(Path.Combine(LocalDataProvider.GetRoot(), AppSettings.DatabaseFile))
                .CreateLogger();
            // Written through the sink into the database, so the pass has to send a row it did not
            // add itself.
            Log.Information("Tool {Id} checked", tool);

            await Pass();
            // The second pass must send nothing new; the single-item checks below prove that every
            // row went exactly once.
            await Pass();

            Assert.True(sessionData.ConnectionAvailable);
            foreach (var path in new[] { "tool-check", "open-and-close-time", "rescue-tool-log", "rescue-tool-data", "battery-data" })
            {
                Assert.Single(standIn.Data.Posted["/api/app/" + path]);
            }
            var hip = Assert.Single(standIn.Data.HIPs);
            Assert.Equal(Serial, hip.SerialNumber);
            // store-log-entry bodies are lists of entries, so they are flattened before picking
            // the one whose message holds the tool GUID.
            var log = Assert.Single(standIn.Data.Posted["/api/app/store-log-entry"].Cast<List<CreateUpdateStoreLogEntryDto>>()
                .SelectMany(x => x), x => x.RenderedMessage.Contains(tool.ToString()));
            Assert.Equal("Information", log.Level);
            Assert.NotNull(log.TimeStamp);
            // The structured property name from the message template must survive into the sent
            // Properties text.
            Assert.Contains("\"Id\"", log.Properties);
            using (var context = new SDTContext())
            {
                Assert.All(SentDates(context), sentDate => Assert.NotNull(sentDate));
            }
        }

        [Fact]
        public async Task APassPurgesSentRowsPastTheirAgeAndKeepsUnsentOnes()
        {
            using (var context = new SDTContext())
            {
                // Each kind sent a day past its age: HIPs 60 days, the others 7.
                var logSent = DateTime.UtcNow.AddDays(-8);
                // One day older than the 60-day HIP age; the other kinds use logSent, one day past
                // their 7-day age.
                var hipSent = DateTime.UtcNow.AddDays(-61);
                context.Logs.Add(new LogEntry { RenderedMessage = "old", SentDate = logSent });
                context.HIPs.Add(new HIPEntry { ArticleNumber = Article, SerialNumber = Serial, UserId = sessionData.DefaultUserId, SentDate = hipSent });
                context.ToolChecks.Add(new ToolCheckEntry { ArticleNumber = Article, SerialNumber = Serial, SentDate = logSent });
                context.OpenAndCloseTimes.Add(new OpenAndCloseTime { ArticleNumber = Article, SerialNumber = Serial, SentDate = logSent });
                context.DiagnosticToolLogs.Add(new DiagnosticToolLog { ArticleNumber = Article, SerialNumber = Serial, SentDate = logSent });
                context.DiagnosticToolDatas.Add(new DiagnosticToolData { ArticleNumber = Article, SerialNumber = Serial, SentDate = logSent });
                context.DiagnosticBatteryDatas.Add(new DiagnosticBatteryData { Model = "B", SerialNumber = Serial, SentDate = logSent });
                context.SaveChanges();
            }
            await StoreOneRowOfEachKind();

            await Pass();

            using (var context = new SDTContext())
            {
                var sentDates = SentDates(context);
                // Seven is one row per kind: the seven old sent rows are purged and the seven rows
                // stored afterwards remain.
                Assert.Equal(7, sentDates.Count);
                // A null SentDate fails the comparison, so this also shows each remaining row was
                // sent during this pass.
                Assert.All(sentDates, sentDate => Assert.True(sentDate > DateTime.Now.AddDays(-1)));
            }
        }

        [Fact]
        public async Task RowsWaitUnsentWhileTheWebServiceIsDownAndGoOnceItIsBack()
        {
            await StoreOneRowOfEachKind();
            var port = new Uri(standIn.BaseUrl).Port;
            standIn.Dispose();
            // Forced true, so the assertion after the pass shows that the failed pass itself set
            // it to false.
            sessionData.ConnectionAvailable = true;

            await Pass();

            Assert.False(sessionData.ConnectionAvailable);
            using (var context = new SDTContext())
            {
                Assert.All(SentDates(context), sentDate => Assert.Null(sentDate));
            }

            standIn = new WebApiStandIn("webapi-data.json");
            standIn.Start(port);
            await Pass();

            Assert.True(sessionData.ConnectionAvailable);
            Assert.Single(standIn.Data.HIPs);
            Assert.Equal(6, standIn.Data.Posted.Count);
            using (var context = new SDTContext())
            {
                Assert.All(SentDates(context), sentDate => Assert.NotNull(sentDate));
            }
        }

        /// <summary>
        /// One row of each kind, stored as the program stores them (a log row as the Serilog sink writes it).
        /// </summary>
        private async Task StoreOneRowOfEachKind()
        {
            using (var context = new SDTContext())
            {
                // Loads the seeded default user into the session before the services store rows
                // under it.
                sessionData.User = context.Users.Find(sessionData.DefaultUserId);
                // The timestamp is a round-trip "o" string, the form the Serilog sink writes.
                context.Logs.Add(new LogEntry { Timestamp = DateTimeOffset.Now.ToString("o"), Level = "Information", RenderedMessage = "stored" });
                context.DiagnosticToolLogs.Add(new DiagnosticToolLog { ArticleNumber = Article, SerialNumber = Serial, Index = 1 });
                context.DiagnosticToolDatas.Add(new DiagnosticToolData { ArticleNumber = Article, SerialNumber = Serial, SwitchOnCount = 12 });
                context.DiagnosticBatteryDatas.Add(new DiagnosticBatteryData { Model = "B", SerialNumber = Serial, CycleCount = 40 });
                context.SaveChanges();
            }
            // HIPs, tool checks and open/close times are stored through the services rather than
            // the context.
            await hipService.AddHIP(new HIPResult { ArticleNumber = Article, SerialNumber = Serial, Passed = true, Pdf = new byte[] { 0x25 }, ValidateDate = DateTimeOffset.Now });
            toolCheckService.AddToolCheck(new ToolCheckEntry { ArticleNumber = Article, SerialNumber = Serial, Status = DiagnosticTool.Desktop.DataAccess.Enums.ToolCheckStatus.Passed });
            hipService.AddOpenAndCloseTime(new OpenAndCloseTime { ArticleNumber = Article, SerialNumber = Serial, OpenTime = 5 });
        }

        /// <summary>
        /// Log rows are limited to the "stored" and "old" messages, so rows written by the sink or
        /// by the services during a test do not count.
        /// </summary>
        private static List<DateTime?> SentDates(SDTContext context) =>
            context.Logs.Where(x => x.RenderedMessage == "stored" || x.RenderedMessage == "old").Select(x => x.SentDate)
                .Concat(context.HIPs.Select(x => x.SentDate))
                .Concat(context.ToolChecks.Select(x => x.SentDate))
                .Concat(context.OpenAndCloseTimes.Select(x => x.SentDate))
                .Concat(context.DiagnosticToolLogs.Select(x => x.SentDate))
                .Concat(context.DiagnosticToolDatas.Select(x => x.SentDate))
                .Concat(context.DiagnosticBatteryDatas.Select(x => x.SentDate)).ToList();

        /// <summary>
        /// One pass of the timer handler (async void), awaited through the synchronisation context its
        /// builder reports its end to.
        /// </summary>
        private Task Pass()
        {
            var context = new PassContext();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                // Invoked with a null sender and null event arguments; Invoke returns as soon as
                // the handler first awaits something not yet complete.
                typeof(SynchronisationService).GetMethod("SynchronisationTimer_Elapsed", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(synchronisationService, new object[] { null, null });
            }
            finally
            {
                // Restored right after the call so the test thread does not keep PassContext; the
                // handler's builder has already captured it.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            // Completes when the builder reports the end of the async void method through
            // OperationCompleted.
            return context.Completed.Task;
        }

        private class PassContext : SynchronizationContext
        {
            /// <summary>
            /// TrySetResult keeps a second completion report from throwing.
            /// </summary>
            public TaskCompletionSource<bool> Completed { get; } = new TaskCompletionSource<bool>();

            /// <summary>
            /// The async void method builder calls this on its captured context when the handler
            /// finishes.
            /// </summary>
            public override void OperationCompleted() => Completed.TrySetResult(true);

            /// <summary>
            /// Continuations the handler posts here run on the thread pool, since the test thread
            /// runs no message loop.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => ThreadPool.QueueUserWorkItem(_ => d(state));
        }
    }
}
