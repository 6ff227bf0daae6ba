/*
 * Checks what a machine with an empty data folder gets on first start, and two database rules the
 * background jobs depend on. Reading the global settings creates the database file with a
 * first-start flag and the default user, whose settings are metric with no language.
 * DefinitionProvider must define every tool error code and a three-part vector for every gauge.
 * Deleting a parent row must also delete its children in the database, and the Serilog SQLite sink
 * must write rows that the Logs table maps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Branelia.DiagnosticTool.Desktop;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.Services;
using Serilog;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Desktop
{
    /// <summary>
    /// The first start on a machine with no database, as MainViewModel.InitializeSettings reads it,
    /// and the database rules the jobs rest on.
    /// </summary>
    [Collection(TestDataFolder.Collection)]
    public class FirstStartTests
    {
        [Fact]
        public void FirstStartReadsGlobalSettingsAndTheDefaultUser()
        {
            using (var folder = new TestDataFolder())
            {
                var sessionData = new SessionData();
                var settingsService = new SettingsService(new DatabaseHelper());
                using (var apiService = new ApiService(sessionData))
                {
                    var userService = new UserService(new DatabaseHelper(), settingsService, sessionData, apiService);

                    // On the empty folder, this first call creates the database and its
                    // first-start rows, as the File.Exists check below confirms.
                    var globalSettings = settingsService.GetGlobalSettings();
                    var user = userService.GetUserIncludingSettings(globalSettings.LastLoggedInUserId);

                    Assert.True(File.Exists(Path.Combine(folder.Root, AppSettings.DatabaseFile)));
                    Assert.True(globalSettings.FirstTimeStartUp);
                    Assert.Equal(sessionData.DefaultUserId, globalSettings.LastLoggedInUserId);
                    Assert.Equal(UnitType.Metric, user.Settings.UnitType);
                    Assert.Null(user.Settings.Language);
                }

                var definitions = new DefinitionProvider();
                // Comparing against the sorted range from 0 up to ESC_numErrorCodes means each
                // error code has exactly one definition, none missing or duplicated.
                Assert.Equal(Enumerable.Range(0, (int)ToolErrorType.ESC_numErrorCodes).Cast<ToolErrorType>(),
                    definitions.GetToolLogDefinitions().Select(x => x.Status).OrderBy(x => x));
                // Each gauge's Vector must split into exactly three comma-separated parts.
                Assert.All(Enum.GetValues(typeof(GaugeType)).Cast<GaugeType>(),
                    gauge => Assert.Equal(3, definitions.GetDashboardDefinitionByGaugeType(gauge).Vector.Split(',').Length));
            }
        }

        [Fact]
        public void DeletingAParentDeletesItsChildRows()
        {
            using (new TestDataFolder())
            {
                using (var context = new SDTContext())
                {
                    context.DiagnosticToolDatas.Add(new DiagnosticToolData
                    {
                        RangeTypeLogs = new List<RangeTypeLog> { new RangeTypeLog { Type = RangeType.PressureLog, Count = 3 } }
                    });
                    context.ToolChecks.Add(new ToolCheckEntry
                    {
                        SnapShots = new List<ToolCheckSnapShotData> { new ToolCheckSnapShotData { Stage = 1 } }
                    });
                    context.SaveChanges();
                }

                // As the purges do: the parents only, their children not loaded.
                using (var context = new SDTContext())
                {
                    // The children are never loaded into this context, so their rows disappear
                    // only if the database itself cascades the delete.
                    context.DiagnosticToolDatas.RemoveRange(context.DiagnosticToolDatas.ToList());
                    context.ToolChecks.RemoveRange(context.ToolChecks.ToList());
                    context.SaveChanges();
                }

                using (var context = new SDTContext())
                {
                    Assert.Empty(context.Set<RangeTypeLog>().ToList());
                    Assert.Empty(context.ToolCheckSnapShotDatas.ToList());
                }
            }
        }

        [Fact]
        public void TheLogSinkWritesRowsTheLogsTableReads()
        {
            using (var folder = new TestDataFolder())
            {
                using (var context = new SDTContext())
                {
                    // Initialize creates the database and its Logs table before the sink opens the
                    // same file, so the sink writes into the schema SDTContext reads.
                    context.Database.Initialize(false);
                }
                using (var logger = new LoggerConfiguration()
                    .WriteTo.SQLite(Path.Combine(folder.Root, AppSettings.DatabaseFile))
                    .CreateLogger())
                {
                    // Disposing the logger at the end of this block flushes the event before the
                    // read below.
                    logger.Warning("Battery {SerialNumber} too warm", "B42");
                }

                using (var context = new SDTContext())
                {
                    var entry = context.Logs.Single();
                    Assert.Equal("Warning", entry.Level);
                    Assert.Contains("B42", entry.RenderedMessage);
                    Assert.Contains("SerialNumber", entry.Properties);
                    // A freshly written log row has no SentDate.
                    Assert.Null(entry.SentDate);
                }
            }
        }
    }
}
