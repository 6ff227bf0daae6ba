/*
 * Keeps HIP results and open/close time records in a local database and syncs them with the API.
 * Records are first saved locally with no sent date. When the session reports a connection, each
 * handler posts the unsent rows, stamps them with a UTC sent date, and then removes sent rows
 * older than a retention window. Each method opens its own short-lived SDTContext. The only shared
 * state is the injected SessionData, whose ConnectionAvailable flag gates syncing and is cleared
 * when posting or deleting throws.
 */
#nullable enable
using AutoMapper;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.HIP.Model;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    public class HIPService
    {
        /// <summary>
        /// Negative so it can go straight into AddDays, giving a cutoff 60 days before the current
        /// UTC time.
        /// </summary>
        private const int DaysToKeepHips = -60;
        /// <summary>
        /// Negative for the same reason, giving a cutoff 7 days before the current UTC time.
        /// </summary>
        private const int DaysToKeepOpenAndCloseTime = -7;

        private readonly IMapper _mapper;
        private readonly SessionData _sessionData;
        private readonly ApiService _apiService;

        public HIPService(IMapper mapper, SessionData sessionData, ApiService apiService)
        {
            _mapper = mapper;
            _sessionData = sessionData;
            _apiService = apiService;
        }

        /// <summary>
        /// Add a HIP entry to the database
        /// </summary>
        /// <param name="hip">HIP entry to add</param>
        public async Task AddHIP(HIPResult hip)
        {
            try
            {
                if (hip == null)
                    throw new InvalidOperationException("Attempted to add a null HIP");

                HIPEntry newEntry = _mapper.Map<HIPEntry>(hip);
                // Ties the entry to the current session user. A null User throws here, and the
                // catch below logs it, so nothing is saved.
                newEntry.UserId = _sessionData.User.Id;

                using SDTContext context = new SDTContext();
                context.Set<HIPEntry>().Add(newEntry);
                await context.SaveChangesAsync();
            }
            catch (Exception e)
            {
                // Errors, including the null-argument check above, are logged and not rethrown, so
                // callers cannot tell whether the entry was stored.
                Log.Logger.Error(e, "Error while attempting to add HIP");
            }
        }

        public async Task<DateTimeOffset?> GetExpirationDateForModelType(string model, string type)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(model))
                    throw new InvalidOperationException("attempted to set expiration date for model but given model was empty");

                if (string.IsNullOrWhiteSpace(type))
                    throw new InvalidOperationException("Attempted to set expiration date for type but given type was empty");

                using SDTContext context = new SDTContext();
                // Loads every expiration date for the exact model and article type pair, so the
                // maximum below is taken in memory.
                var result = await context.Set<HIPEntry>().Where(h => h.Model == model && h.ArticleType == type).Select(hip => hip.ExpirationDate).ToListAsync();

                if (result.Any())
                {
                    // The latest expiration wins. It is treated as UTC whatever Kind it was stored
                    // with, then converted to local time, so a stored 12:00 becomes 14:00 on a
                    // machine at UTC+2.
                    return ((DateTimeOffset)DateTime.SpecifyKind(result.Max(), DateTimeKind.Utc)).ToLocalTime();
                }
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Error while attempting to get the last calibration date for a HIP based on model and type.");
            }

            // Null covers no matching entries, blank arguments and any failed query alike.
            return null;
        }

        /// <summary>
        /// Handles unsent hip entries.
        /// When connectionAvailble = true, the entries will be posted and stored, and removed from the local database
        /// </summary>
        public async Task HandleHIPEntries()
        {
            try
            {
                // While offline, nothing is posted or deleted, and entries keep waiting in the
                // local database.
                if (_sessionData.ConnectionAvailable)
                {
                    // Posting runs first so that rows sent in this pass get a SentDate, which the
                    // delete step requires before it will consider a row.
                    await PostAndSaveStoreHIPEntriesAsync();
                    await DeleteHipEntriesAsync();
                }
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Error occured while trying to add HIP to API");
                // A failure in either step marks the session offline, so later sync calls skip
                // their work while the flag stays false.
                _sessionData.ConnectionAvailable = false;
            }
        }


        /// <summary>
        /// Post all hip entries from the local database to api
        /// </summary>
        private async Task PostAndSaveStoreHIPEntriesAsync()
        {
            try
            {
                using SDTContext context = new SDTContext();
                // A missing SentDate is what marks a row as not yet delivered.
                var unsentHipEntries = await context.Set<HIPEntry>().Where(x => !x.SentDate.HasValue).ToListAsync();
                if (unsentHipEntries.Any())
                {
                    foreach (var unsentHipEntry in unsentHipEntries)
                    {
                        // The API payload is rebuilt from the stored JSON snapshot, not from the
                        // entity's columns.
                        var hipResult = JsonConvert.DeserializeObject<HIPResult>(unsentHipEntry.Json);
                        var hipEntryDto = _mapper.Map<CreateUpdateHIPDto>(hipResult);
                        // Carries over the local save time so the API receives when the result was
                        // recorded rather than when it was posted.
                        hipEntryDto.SavedDate = unsentHipEntry.SavedDate;
                        await _apiService.PostHIPEntry(hipEntryDto);
                        unsentHipEntry.SentDate = DateTime.UtcNow;
                        // Committing after each post keeps progress. If a later post throws,
                        // earlier rows keep their SentDate and are not resent, while the failing
                        // row stays unsent and is retried on the next call.
                        await context.SaveChangesAsync();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Error occured while trying to post and save hip entries");
                throw; // rethrow so that HandleHipEntries cath this error too
            }
        }


        /// <summary>
        /// Deletes hip entries from database that are 60 days or older
        /// </summary>
        /// <returns>Task</returns>
        private async Task DeleteHipEntriesAsync()
        {
            try
            {
                using SDTContext context = new SDTContext();

                bool loop = true;
                var sentBefore = DateTime.UtcNow.AddDays(DaysToKeepHips); // 60 days for now
                do
                {
                    // removes sent entries older than the retention period from the db, in batches of 20
                    var hips = await context.HIPs.Where(hip => hip.SentDate.HasValue && hip.SentDate < sentBefore)
                        .OrderBy(x => x.Id)
                        .Take(20)
                        .ToListAsync();

                    // Each pass re-queries after saving, so the same ordered Take returns the next
                    // batch. For example, 45 expired rows are removed as 20, 20 and 5, and a
                    // fourth, empty query ends the loop.
                    if (hips.Any())
                    {
                        context.HIPs.RemoveRange(hips);
                        await context.SaveChangesAsync();
                    }
                    else
                    {
                        loop = false;
                    }
                } while (loop);
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Error occured while trying to delete the stored hips");
                // Rethrown so HandleHIPEntries can log it again and mark the connection
                // unavailable.
                throw;
            }
        }

        #region OpenAndCloseTime

        /// <summary>
        /// Add an openandclosetime to the database
        /// </summary>
        /// <param name="openAndCloseTime">open and closetime to add</param>
        public void AddOpenAndCloseTime(OpenAndCloseTime openAndCloseTime)
        {
            try
            {
                using SDTContext context = new SDTContext();
                // The record is stored as given, with no user id assigned, and the save is
                // synchronous.
                context.OpenAndCloseTimes.Add(openAndCloseTime);
                context.SaveChanges();
            }
            catch (Exception e)
            {
                // Failures are only logged, so the caller is not told the record was lost.
                Log.Logger.Error(e, "Error while attempting to add open and close time");
            }
        }

        /// <summary>
        /// Handles unsent openandclosetimes.
        /// When connectionAvailble = true, the entries will be posted and removed from the local database
        /// </summary>
        public async Task HandleOpenAndCloseTimes()
        {
            try
            {
                // Uses the same connection gate and post-then-delete order as the HIP handler.
                if (_sessionData.ConnectionAvailable)
                {
                    await PostOpenAndCloseTimesAsync();
                    await DeleteOpenAndCloseTimesAsync();
                }
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Error occured while trying to add open and close times to API");
                // Clearing the flag makes later handler calls skip syncing while it stays false.
                _sessionData.ConnectionAvailable = false;
            }
        }


        /// <summary>
        /// Post all open and close times from the local database to api
        /// </summary>
        public async Task PostOpenAndCloseTimesAsync()
        {
            try
            {
                using SDTContext context = new SDTContext();
                var unsentOpenAndCloseTimes = await context.OpenAndCloseTimes.Where(x => !x.SentDate.HasValue).ToListAsync();
                if (unsentOpenAndCloseTimes.Any())
                {
                    foreach (var unsentOpenAndCloseTime in unsentOpenAndCloseTimes)
                    {
                        // Unlike HIP entries, the DTO is mapped directly from the entity because
                        // no JSON snapshot is involved.
                        var openAndCloseTimeDto = _mapper.Map<OpenAndCloseTime, CreateUpdateOpenAndCloseTimeDto>(unsentOpenAndCloseTime);
                        // Each record is sent on its own in a one-element collection, so a failure
                        // affects only the current record.
                        await _apiService.PostOpenAndCloseTimeAsync(new() { openAndCloseTimeDto });
                        unsentOpenAndCloseTime.SentDate = DateTime.UtcNow;
                        // Per-record commit: records posted before a failure stay marked as sent,
                        // and the failing one is retried later.
                        await context.SaveChangesAsync();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Error occured while trying to post open and close times");
                throw; // rethrow so that HandleOpenAndCloseTimes cath this error too
            }
        }

        /// <summary>
        /// Deletes openandcloseTimes from database that are 7 days or older
        /// </summary>
        /// <returns>Task</returns>
        public async Task DeleteOpenAndCloseTimesAsync()
        {
            try
            {
                using SDTContext context = new SDTContext();

                var sentBefore = DateTime.UtcNow.AddDays(DaysToKeepOpenAndCloseTime);
                // All expired sent records are loaded and removed in one save, without the
                // batching used for HIPs.
                var openAndCloseTimes = await context.OpenAndCloseTimes.Where(time => time.SentDate.HasValue && time.SentDate < sentBefore).ToListAsync();

                if (openAndCloseTimes.Any())
                {
                    context.OpenAndCloseTimes.RemoveRange(openAndCloseTimes);
                    await context.SaveChangesAsync();
                }
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Error occured while trying to delete the stored open and close times");
                // Rethrown so HandleOpenAndCloseTimes clears the connection flag. Because the
                // method is public, direct callers receive the exception too.
                throw;
            }
        }
        #endregion

    }
}
