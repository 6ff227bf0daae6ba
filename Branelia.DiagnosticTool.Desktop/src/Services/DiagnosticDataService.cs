/*
 * Keeps diagnostic tool logs, tool data and battery data in the local SDTContext database and
 * uploads them through ApiService. The Save methods write new rows locally, and the tool and
 * battery Save methods skip a write when a matching row was saved within the last 15 minutes. Each
 * Handle method runs only while SessionData reports a connection. It first posts every unsent row
 * and stamps its SentDate, then deletes rows whose SentDate is at least seven days old. Every
 * method opens its own short-lived context, so no tracked entities are shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Serilog;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    public class DiagnosticDataService
    {
        /// <summary>
        /// Minutes that must pass after the newest matching row's SavedDate before another row for
        /// the same device is written. A row saved 10 minutes ago blocks a write; one saved 16
        /// minutes ago allows it.
        /// </summary>
        private const int TimeIntervalToAllowSave = 15;

        /// <summary>
        /// Age in days, measured from SentDate, at which uploaded rows are removed by the Delete
        /// methods.
        /// </summary>
        private const int DaysToKeepData = 7;

        private readonly IMapper mapper;
        private readonly ApiService apiService;
        private readonly SessionData sessionData;
        private readonly DatabaseHelper databaseHelper;

        public DiagnosticDataService(IMapper mapper, ApiService apiService, SessionData sessionData, DatabaseHelper databaseHelper)
        {
            this.mapper = mapper;
            this.apiService = apiService;
            this.sessionData = sessionData;
            this.databaseHelper = databaseHelper;
        }

        /// <summary>
        /// Posting runs before deleting, so a row saved and sent in this pass starts its seven-day
        /// age from now. Any exception from either step is logged and clears ConnectionAvailable,
        /// so later Handle calls do nothing while the flag stays false.
        /// </summary>
        public async Task HandleDiagnosticToolLogs()
        {
            if (this.sessionData.ConnectionAvailable)
            {
                try
                {
                    await this.PostAndSaveDiagnosticToolLogs();
                    await this.DeleteDiagnosticToolLogEntries();
                }
                catch (Exception e)
                {
                    Log.Logger.Error(e, nameof(DiagnosticDataService));
                    this.sessionData.ConnectionAvailable = false;
                }
            }
        }

        public async Task PostAndSaveDiagnosticToolLogs()
        {
            using (var context = new SDTContext())
            {
                // Only rows without a SentDate are selected, so rows already uploaded are not
                // posted again.
                var diagnosticToolLogs = await context.DiagnosticToolLogs
                    .Where(
                        x => (!x.SentDate.HasValue)
                        && (x.ArticleNumber != null || x.ArticleNumber.Trim() == string.Empty)
                        && (x.SerialNumber != null || x.SerialNumber.Trim() == string.Empty)).ToListAsync();

                if (diagnosticToolLogs.Any())
                {
                    // Each log is posted alone, and SaveChangesAsync runs after each one. If a
                    // post throws partway through, the rows before it keep their SentDate and the
                    // rest stay unsent for the next run. The exception reaches
                    // HandleDiagnosticToolLogs.
                    foreach (var log in diagnosticToolLogs)
                    {
                        var createUpdateRescueToolLogDto = this.mapper.Map<CreateUpdateRescueToolLogDto>(log);
                        await this.apiService.PostRescueToolLogEntries(new List<CreateUpdateRescueToolLogDto> { createUpdateRescueToolLogDto });
                        log.SentDate = DateTime.UtcNow;
                        await context.SaveChangesAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Save the diagnostic tool log, if it does not exist.
        /// </summary>
        /// <param name="diagnosticToolLogs"></param>
        /// <param name="articleNumber"></param>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public List<DiagnosticToolLog> SaveIfNotExistList(List<DiagnosticToolLog> diagnosticToolLogs, string articleNumber, string serialNumber)
        {
            if (!string.IsNullOrWhiteSpace(articleNumber))
            {
                if (!string.IsNullOrWhiteSpace(serialNumber))
                {
                    try
                    {
                        using (var context = new SDTContext())
                        {
                            var validDiagnosticToolLogs = diagnosticToolLogs.Where(x => x != null);
                            foreach (var diagnosticToolLog in validDiagnosticToolLogs)
                            {
                                // A row counts as a duplicate when the device's article and serial
                                // number and the Status, Index, TimeStamp and both temperatures
                                // all match. Because each new row is saved before the next item is
                                // checked, a repeat later in the same input list is found by this
                                // query and skipped.
                                if (!context.DiagnosticToolLogs.Any(
                                        x =>
                                        (x.ArticleNumber == articleNumber
                                         && x.SerialNumber == serialNumber)
                                        && (x.Status == diagnosticToolLog.Status
                                            && x.Index == diagnosticToolLog.Index
                                            && x.TimeStamp == diagnosticToolLog.TimeStamp
                                            && x.TemperatureOil_kC == diagnosticToolLog.TemperatureOil_kC
                                            && x.TemperatureMotor_kC == diagnosticToolLog.TemperatureMotor_kC)
                                        ))
                                {
                                    // The device identity is copied onto the caller's entity
                                    // before it is added, so entities in the returned list that
                                    // were inserted also carry these numbers.
                                    diagnosticToolLog.ArticleNumber = articleNumber;
                                    diagnosticToolLog.SerialNumber = serialNumber;
                                    context.DiagnosticToolLogs.Add(diagnosticToolLog);
                                    context.SaveChanges();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and swallowed, and rows saved before the failure stay
                        // in the database. The input list is returned unchanged in either case, as
                        // it is when either number is blank.
                        Log.Logger.Error(ex, nameof(DiagnosticDataService));
                    }
                }
            }
            return diagnosticToolLogs;
        }

        private async Task DeleteDiagnosticToolLogEntries()
        {
            using (var context = new SDTContext())
            {
                // The whole table is loaded and filtered in memory. A row with no SentDate falls
                // back to DateTime.Now, which gives an age of zero, so unsent rows are never
                // removed. A row sent eight days ago has an age of at least 7 and is removed.
                var diagnosticToolLogs = (await context.DiagnosticToolLogs.ToListAsync()).Where(x => (DateTime.Now - (x.SentDate ?? DateTime.Now)).TotalDays >= DaysToKeepData);

                if (diagnosticToolLogs.Any())
                {
                    context.DiagnosticToolLogs.RemoveRange(diagnosticToolLogs);
                    await context.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Same flow as HandleDiagnosticToolLogs, applied to tool data rows.
        /// </summary>
        public async Task HandleDiagnosticToolData()
        {
            if (this.sessionData.ConnectionAvailable)
            {
                try
                {
                    await this.PostAndSaveDiagnosticToolData();
                    await this.DeleteDiagnosticToolDataEntries();
                }
                catch (Exception e)
                {
                    Log.Logger.Error(e, nameof(DiagnosticDataService));
                    this.sessionData.ConnectionAvailable = false;
                }
            }
        }

        public async Task PostAndSaveDiagnosticToolData()
        {
            using (var context = new SDTContext())
            {
                // RangeTypeLogs is included so the child collection is loaded when the mapper
                // builds the DTO.
                var diagnosticToolDatas = await context.DiagnosticToolDatas
                    .Include(d => d.RangeTypeLogs)
                    .Where(
                        x => (!x.SentDate.HasValue)
                        && (x.ArticleNumber != null || x.ArticleNumber.Trim() == string.Empty)
                        && (x.SerialNumber != null || x.SerialNumber.Trim() == string.Empty)).ToListAsync();

                if (diagnosticToolDatas.Any())
                {
                    // As with logs, each row is posted and marked one at a time, so a failure
                    // leaves only the remaining rows unsent.
                    foreach (var diagnosticToolData in diagnosticToolDatas)
                    {
                        var createUpdateRescueToolDataDto = this.mapper.Map<CreateUpdateRescueToolDataDto>(diagnosticToolData);
                        await this.apiService.PostRescueToolDataEntries(new List<CreateUpdateRescueToolDataDto> { createUpdateRescueToolDataDto });
                        diagnosticToolData.SentDate = DateTime.UtcNow;
                        await context.SaveChangesAsync();
                    }
                }
            }
        }

        public void Save(RescueToolLoggingData rescueToolLoggingData, bool hasPressureSensor)
        {
            if (!string.IsNullOrWhiteSpace(rescueToolLoggingData.ArticleNumber))
            {
                if (!string.IsNullOrWhiteSpace(rescueToolLoggingData.SerialNumber))
                {
                    try
                    {
                        using (var context = new SDTContext())
                        {
                            // The row with the highest Id for this article and serial number is
                            // treated as the newest save for the device.
                            var diagnosticToolData = context.DiagnosticToolDatas.OrderByDescending(d => d.Id).FirstOrDefault(
                                    d => d.ArticleNumber == rescueToolLoggingData.ArticleNumber
                                    && d.SerialNumber == rescueToolLoggingData.SerialNumber);

                            // A new row is written when the device has no row yet, or when its
                            // newest row was saved more than TimeIntervalToAllowSave minutes ago.
                            if (diagnosticToolData == null || ((DateTime.Now - diagnosticToolData.SavedDate).TotalMinutes > TimeIntervalToAllowSave))
                            {
                                var model = this.mapper.Map<DiagnosticToolData>(rescueToolLoggingData);
                                // HasPressureSensor comes from the caller, so it is set after
                                // mapping.
                                model.HasPressureSensor = hasPressureSensor;
                                this.databaseHelper.Save(model, context);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Logger.Error(ex, nameof(DiagnosticDataService));
                    }
                }
            }
        }

        private async Task DeleteDiagnosticToolDataEntries()
        {
            using (var context = new SDTContext())
            {
                var diagnosticToolDatas = (await context.DiagnosticToolDatas.ToListAsync()).Where(x => (DateTime.Now - (x.SentDate ?? DateTime.Now)).TotalDays >= DaysToKeepData);

                if (diagnosticToolDatas.Any())
                {
                    context.DiagnosticToolDatas.RemoveRange(diagnosticToolDatas);
                    await context.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Same flow as the other Handle methods, applied to battery rows.
        /// </summary>
        public async Task HandleDiagnosticBatteryData()
        {
            if (this.sessionData.ConnectionAvailable)
            {
                try
                {
                    await this.PostAndSaveDiagnosticBatteryData();
                    await this.DeleteDiagnosticBatteryDataEntries();
                }
                catch (Exception e)
                {
                    Log.Logger.Error(e, nameof(DiagnosticDataService));
                    this.sessionData.ConnectionAvailable = false;
                }
            }
        }

        public async Task PostAndSaveDiagnosticBatteryData()
        {
            using (var context = new SDTContext())
            {
                var diagnosticBatteryDatas = await context.DiagnosticBatteryDatas
                    .Where(
                        x => (!x.SentDate.HasValue)
                        && (x.Model != null || x.Model.Trim() == string.Empty)
                        && (x.SerialNumber != null || x.SerialNumber.Trim() == string.Empty)).ToListAsync();

                if (diagnosticBatteryDatas.Any())
                {
                    // Unlike tool logs and data, all unsent battery rows are mapped and posted in
                    // one batch. SentDate is stamped on every row only after the post returns, so
                    // a failed post leaves the whole batch unsent.
                    var createUpdateBatteryDataDtos = this.mapper.Map<List<CreateUpdateBatteryDataDto>>(diagnosticBatteryDatas);
                    await this.apiService.PostBatteryDataEntries(createUpdateBatteryDataDtos);
                    diagnosticBatteryDatas.ForEach(m => m.SentDate = DateTime.UtcNow);
                    await context.SaveChangesAsync();
                }
            }
        }

        public void Save(BatteryLoggingData batteryLoggingData)
        {
            // The null-conditional check means a null argument, or one with a blank serial number,
            // is ignored without saving.
            if (!string.IsNullOrWhiteSpace(batteryLoggingData?.SerialNumber))
            {
                try
                {
                    var batteryData = this.mapper.Map<DiagnosticBatteryData>(batteryLoggingData);
                    using (var context = new SDTContext())
                    {
                        // Battery rows are matched by serial number and Model, and the newest by
                        // Id is checked.
                        var diagnosticBatteryData = context.DiagnosticBatteryDatas.OrderByDescending(d => d.Id)
                            .FirstOrDefault(d => d.SerialNumber == batteryData.SerialNumber && d.Model == batteryData.Model);

                        // A row is saved when the battery has no row, when the last save is older
                        // than 15 minutes, or when SWVersion differs from the newest row. A
                        // software change is therefore recorded even if the last row was saved one
                        // minute earlier.
                        if ((diagnosticBatteryData == null || ((DateTime.Now - diagnosticBatteryData.SavedDate).TotalMinutes > TimeIntervalToAllowSave))
                            || (diagnosticBatteryData != null && diagnosticBatteryData.SWVersion != batteryData.SWVersion))
                        {
                            this.databaseHelper.Save(batteryData, context);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Mapping and database errors are logged and not rethrown, so callers never
                    // see a failed battery save.
                    Log.Logger.Error(ex, nameof(DiagnosticDataService));
                }
            }
        }

        private async Task DeleteDiagnosticBatteryDataEntries()
        {
            using (var context = new SDTContext())
            {
                // The age rule matches the other Delete methods: unsent rows have an age of zero
                // and stay, while rows sent seven or more days ago are removed.
                var diagnosticBatteryDatas = (await context.DiagnosticBatteryDatas.ToListAsync())
                    .Where(x => (DateTime.Now - (x.SentDate ?? DateTime.Now)).TotalDays >= DaysToKeepData);

                if (diagnosticBatteryDatas.Any())
                {
                    context.DiagnosticBatteryDatas.RemoveRange(diagnosticBatteryDatas);
                    await context.SaveChangesAsync();
                }
            }
        }
    }
}
