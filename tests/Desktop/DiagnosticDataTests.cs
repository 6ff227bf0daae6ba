/*
 * Feeds readings received from HDQStandIn through DiagnosticDataService, built with the program's
 * AutoMapper configuration, and reads back what lands in SDTContext. Battery logging data is saved
 * at most once per quarter hour unless the software version changes. Tool logging data saved twice
 * within the quarter hour gives one row, and error logs are mapped to DiagnosticToolLog rows and
 * stored only if not already present. Each test gets a fresh TestDataFolder, so the database
 * starts empty.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using AutoMapper.Configuration;
using Branelia.DiagnosticTool.Desktop;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.DataAccess.Models;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.Tests.HDQ;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Desktop
{
    /// <summary>
    /// Tests that need the HDQ adapter stand-in with a fresh data folder or the web API address:
    /// all are process-wide, so these run alone, after the parallel collections.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AdapterAndDataFolderCollection
    {
        /// <summary>
        /// Used by [Collection] on each class that touches the adapter, the data folder or the web
        /// API address, so they all fall into this one non-parallel collection.
        /// </summary>
        public const string Name = "HDQ adapter and data folder";
    }

    /// <summary>
    /// What the battery page, the dashboard and the log page store of the readings the HDQ
    /// stand-in gives, through DiagnosticDataService and the program's AutoMapper registration.
    /// </summary>
    [Collection(AdapterAndDataFolderCollection.Name)]
    public class DiagnosticDataTests
    {
        /// <summary>
        /// The mapper as App.xaml.cs builds it.
        /// </summary>
        internal static IMapper ProgramMapper()
        {
            // Register adds the program's maps to the expression. Building MapperConfiguration
            // from it then yields the mapper, so the tests map exactly as the registration
            // defines.
            var configuration = new MapperConfigurationExpression();
            AutoMapperRegistrar.Register(configuration);
            return new MapperConfiguration(configuration).CreateMapper();
        }

        /// <summary>
        /// Each call builds its own ApiService and SessionData around the given mapper and a new
        /// DatabaseHelper.
        /// </summary>
        private static DiagnosticDataService CreateService(IMapper mapper) =>
            new DiagnosticDataService(mapper, new ApiService(new SessionData()), new SessionData(), new DatabaseHelper());

        [Fact]
        public void BatteryLoggingDataIsStoredOncePerQuarterHourAndAtOnceOnANewSoftwareVersion()
        {
            using (new TestDataFolder())
            using (new HDQStandIn())
            using (var service = HDQStandIn.CreateService())
            {
                service.Start();
                var logging = RescueToolServiceTests.Receive<BatteryLoggingData>(service);
                var dataService = CreateService(ProgramMapper());

                dataService.Save(logging);
                // A second save straight after the first is dropped, so Single below finds exactly
                // one row.
                dataService.Save(logging);
                using (var context = new SDTContext())
                {
                    var row = context.DiagnosticBatteryDatas.Single();
                    Assert.Equal(("BSN-7781", "BAT-28V-5AH", 3, 2, 2, 70000),
                        (row.SerialNumber, row.Model, row.SWVersion, row.HWVersion, row.UnderVoltage, row.PreChargeShort));
                    // Backdating SavedDate by 16 minutes puts the row outside the quarter hour, so
                    // the next save is stored again.
                    row.SavedDate = DateTime.UtcNow.AddMinutes(-16);
                    context.SaveChanges();
                }

                dataService.Save(logging);
                logging.Revision = 0x0204;
                // Revision 0x0204 changes SWVersion from 3 to 4. That row is stored at once even
                // though the previous one is seconds old, so the three rows read 3, 3, 4.
                dataService.Save(logging);
                using (var context = new SDTContext())
                {
                    Assert.Equal(new int?[] { 3, 3, 4 }, context.DiagnosticBatteryDatas.OrderBy(x => x.Id).Select(x => x.SWVersion).ToArray());
                }
            }
        }

        [Fact]
        public void ToolLoggingDataAndErrorLogsAreStoredOnce()
        {
            using (new TestDataFolder())
            using (new HDQStandIn())
            using (var service = HDQStandIn.CreateService())
            {
                service.Start();
                var logging = RescueToolServiceTests.Receive<RescueToolLoggingData>(service);
                var errorLogs = RescueToolServiceTests.Receive<RescueToolErrorLogsData>(service);
                var mapper = ProgramMapper();
                var dataService = CreateService(mapper);

                // DashboardViewModel.SaveToolLogData, twice within the quarter hour.
                dataService.Save(logging, true);
                // The second save within the quarter hour adds nothing; Single below would fail on
                // two rows.
                dataService.Save(logging, true);

                // LogViewModel.VisualizeErrorLogsData and SaveDiagnosticToolLogs, for two reads.
                for (var read = 0; read < 2; read++)
                {
                    // Maps the raw ErrorLogDataStruct entries to entities, then to the ToolLog
                    // view the page shows. Both reads of the same data yield the same two entries,
                    // in index order 1, 2.
                    var logs = mapper.Map<ErrorLogDataStruct[], List<DiagnosticToolLog>>(errorLogs.Errors);
                    var shown = mapper.Map<List<DiagnosticToolLog>, List<ToolLog>>(logs);
                    Assert.Equal(new[] { ToolErrorType.Auto_Off_Timeout, ToolErrorType.Soft_Start_Error }, shown.Select(x => x.Status).ToArray());
                    Assert.Equal(new long[] { 1, 2 }, shown.Select(x => x.Index));
                    // The IQ24 fixed point of kilo-units, in the units the log page shows.
                    Assert.Equal((85, -12, 705L, 27L, 15L, 40L), (shown[0].TemperatureMotor_kC, shown[0].TemperatureBridge_kC, shown[0].PressureOil_kC,
                        shown[0].VoltageBattery_kV, shown[0].BatteryCurrent_A, shown[0].MotorCurrent_kA));
                    // Run twice with the same logs, this must store each entry once, so the stored
                    // rows below hold two timestamps, not four.
                    dataService.SaveIfNotExistList(logs, errorLogs.ArticleNumber, errorLogs.SerialNumber);
                }

                using (var context = new SDTContext())
                {
                    var data = context.DiagnosticToolDatas.Include(x => x.RangeTypeLogs).Single();
                    Assert.Equal(("ART-100200", "SN-0001234", true, 42L, 311), (data.ArticleNumber, data.SerialNumber, data.HasPressureSensor, data.SwitchToHighSpeedCount, data.SwitchOnCount));
                    Assert.Equal((712L, 95L), (data.PressureTop_kbar, data.TemperatureMotorTop_kC));
                    // RangeTypeLogs are loaded through Include; one OldPowerLog entry must carry
                    // running time 600 and count 9 from the tool's data.
                    Assert.Contains(data.RangeTypeLogs, x => x.Type == RangeType.OldPowerLog && x.RunningTime == 600 && x.Count == 9);

                    var stored = context.DiagnosticToolLogs.OrderBy(x => x.Index).ToList();
                    Assert.Equal(new long[] { 123456, 123999 }, stored.Select(x => x.TimeStamp));
                    Assert.All(stored, x => Assert.Equal(("ART-100200", "SN-0001234"), (x.ArticleNumber, x.SerialNumber)));
                }
            }
        }
    }
}
