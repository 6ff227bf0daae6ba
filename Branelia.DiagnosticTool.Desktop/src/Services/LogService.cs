/*
 * Sends unsent log rows to the web service and later deletes rows that were sent more than seven
 * days ago. HandleLogEntries does nothing while SessionData marks the connection unavailable. It
 * sends first and purges second. A failure in either step marks the connection unavailable, so
 * later calls skip until availability is set again.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Serilog;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    /// <summary>
    /// Sends the program's log rows (the "Logs" table the Serilog sink writes) to the web service
    /// and purges those sent long enough ago.
    /// </summary>
    public class LogService
    {
        /// <summary>
        /// A sent row is kept for this many days before DeleteLogEntries removes it.
        /// </summary>
        private const int DaysToKeepData = 7;

        private readonly IMapper mapper;
        private readonly ApiService apiService;
        private readonly SessionData sessionData;

        public LogService(IMapper mapper, ApiService apiService, SessionData sessionData)
        {
            this.mapper = mapper;
            this.apiService = apiService;
            this.sessionData = sessionData;
        }

        public async Task HandleLogEntries()
        {
            if (sessionData.ConnectionAvailable)
            {
                try
                {
                    await PostAndSaveLogEntries();
                    await DeleteLogEntries();
                }
                catch (Exception e)
                {
                    Log.Logger.Error(e, nameof(LogService));
                    sessionData.ConnectionAvailable = false;
                }
            }
        }

        private async Task PostAndSaveLogEntries()
        {
            using (var context = new SDTContext())
            {
                var logEntries = await context.Logs.Where(x => !x.SentDate.HasValue).ToListAsync();
                if (logEntries.Any())
                {
                    // SentDate is stamped only after the post succeeds, so a failed post leaves
                    // the rows unsent and they are sent again on the next call.
                    await apiService.PostLogEntries(mapper.Map<List<CreateUpdateStoreLogEntryDto>>(logEntries));
                    var sentDate = DateTime.UtcNow;
                    logEntries.ForEach(x => x.SentDate = sentDate);
                    await context.SaveChangesAsync();
                }
            }
        }

        private async Task DeleteLogEntries()
        {
            using (var context = new SDTContext())
            {
                // Compared in the database, where SentDate is stored as UTC (read back, it is local time).
                var sentBefore = DateTime.UtcNow.AddDays(-DaysToKeepData);
                // Only rows with a SentDate are purged; unsent rows stay however old they are.
                var logEntries = await context.Logs.Where(x => x.SentDate.HasValue && x.SentDate < sentBefore).ToListAsync();
                if (logEntries.Any())
                {
                    context.Logs.RemoveRange(logEntries);
                    await context.SaveChangesAsync();
                }
            }
        }
    }
}
