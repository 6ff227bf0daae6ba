/*
 * Stores tool-check entries in the local database and, when the session reports a connection,
 * uploads unsent entries to the API and then removes old ones. HandleToolCheckEntries runs the
 * upload before the cleanup. If either step throws, it logs the error and clears the session's
 * connection flag, so later calls skip both steps until the flag is set again. Each method opens
 * its own short-lived SDTContext.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Serilog;

namespace Branelia.DiagnosticTool.Desktop.Services
{
  public class ToolCheckService
  {
    private const int DaysToKeepData = 7;
    private readonly IMapper mapper;
    private readonly ApiService apiService;
    private readonly SessionData sessionData;

    public ToolCheckService(IMapper mapper, ApiService apiService, SessionData sessionData)
    {
      this.mapper = mapper;
      this.apiService = apiService;
      this.sessionData = sessionData;
    }

    public void AddToolCheck(ToolCheckEntry toolCheck)
    {
      try
      {
        using (var context = new SDTContext())
        {
          context.Set<ToolCheckEntry>().Add(toolCheck);
          context.SaveChanges();
        }
      }
      catch (Exception e)
      {
        // The error is only logged, so the caller gets no signal when the save fails.
        Log.Logger.Error(e, "Caught exception in ToolCheckService.cs");
      }
    }

    //Workaround without having background services to not break quality check. 
    //Call this method when data from tooldevice is collected completely.
    public async Task HandleToolCheckEntries()
    {
      try
      {
        if (sessionData.ConnectionAvailable)
        {
          await PostAndSaveToolCheckSnapShotDatas();
          await DeleteToolCheckSnapShotDatas();
        }
      }

      catch (Exception e)
      {
       
        Log.Logger.Error(e, "Caught exception in ToolCheckService.cs");
        // The flag is cleared on any exception, including database errors, not only network
        // failures.
        sessionData.ConnectionAvailable = false;
      }
    }

    public async Task PostAndSaveToolCheckSnapShotDatas()
    {
      using (var context = new SDTContext())
      {
        // Only entries that were never sent and have non-blank article and serial numbers qualify.
        // SnapShots are loaded eagerly so the mapped DTO includes them.
        var toolChecks = await context.ToolChecks.Include(x => x.SnapShots)
          .Where(x => x.SentDate == null && x.ArticleNumber != null && x.ArticleNumber.Trim() != String.Empty 
                                                                    && x.SerialNumber != null && x.SerialNumber.Trim() != String.Empty)
          .ToListAsync();

        if (toolChecks.Any())
        {
          foreach (var toolCheck in toolChecks)
          {
            var createUpdateToolCheckDto = this.mapper.Map<CreateUpdateToolCheckDto>(toolCheck);

            await this.apiService.PostToolCheckEntryAsync(createUpdateToolCheckDto);
            toolCheck.SentDate = DateTime.UtcNow;
            // Saving after each post keeps earlier entries marked as sent if a later post throws.
            // The failed entry keeps a null SentDate and is retried on the next call.
            await context.SaveChangesAsync();
          }
        }
      }
    }

    private async Task DeleteToolCheckSnapShotDatas()
    {
      using (var context = new SDTContext())
      {
        var toolChecks = await context.ToolChecks.ToListAsync();

        // A null SentDate falls back to now, which gives zero days, so unsent entries are never
        // deleted. An entry whose SentDate is 8 days old gives 8 >= 7 and is removed.
        var toRemove = toolChecks.Where(x => (DateTime.Now - (x.SentDate ?? DateTime.Now)).TotalDays >= DaysToKeepData);

        if (toRemove.Any())
        {
          context.ToolChecks.RemoveRange(toRemove);
          await context.SaveChangesAsync();
        }
      }
    }
  }

  
}
