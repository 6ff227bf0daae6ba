/*
 * Runs a background pass of pending-data handlers on a timer that starts as soon as the service is
 * constructed. The first tick comes after 30 seconds, and later ticks come every 5 minutes. Each
 * tick re-checks connectivity when it is marked down, then awaits the handlers one by one, while
 * isBusy makes overlapping ticks skip. Dispose stops the timer.
 */
using System;
using System.Timers;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Serilog;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    public class SynchronisationService : IDisposable
    {
        private readonly ApiService apiService;
        private readonly LogService logService;
        private readonly HIPService hipService;
        private readonly SessionData sessionData;
        private readonly DiagnosticDataService diagnosticDataService;
        private readonly ToolCheckService toolCheckService;
        /// <summary>
        /// Elapsed can fire again while an earlier pass is still awaiting; this flag makes such
        /// ticks skip the handler calls.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// 300000 ms is 5 minutes between passes after the first.
        /// </summary>
        private const int SynchronisationInterval = 300000;
        /// <summary>
        /// 30000 ms is 30 seconds before the first pass.
        /// </summary>
        private const int DelaySynchronisation = 30000;
        private System.Timers.Timer synchronisationTimer;

        public SynchronisationService(ApiService apiService, LogService logService, SessionData sessionData, HIPService hipService, DiagnosticDataService diagnosticDataService, ToolCheckService toolCheckService)
        {

            this.diagnosticDataService = diagnosticDataService;
            this.apiService = apiService;
            this.logService = logService;
            this.sessionData = sessionData;
            this.hipService = hipService;
            this.toolCheckService = toolCheckService;


            // Construction alone starts the schedule; no separate start call is needed.
            StartTimerCheckInternetConnection();
        }

        public void StartTimerCheckInternetConnection()
        {
            // AutoReset defaults to true, so the timer keeps firing until it is stopped.
            synchronisationTimer = new Timer
            {
                Interval = DelaySynchronisation
            };

            synchronisationTimer.Elapsed += SynchronisationTimer_Elapsed;
            synchronisationTimer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread; async void has no caller, so an exception from the pass is
        /// logged here rather than ending the process.
        /// </summary>
        private async void SynchronisationTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The first tick switches to the long interval, which also restarts the countdown.
            // Ticks then land at 30 s, 5 min 30 s, 10 min 30 s and so on.
            if (synchronisationTimer.Interval != SynchronisationInterval)
                synchronisationTimer.Interval = SynchronisationInterval;

            // The flag is read again just after this, so a successful check lets this same tick
            // run the handlers.
            if (!sessionData.ConnectionAvailable)
                await apiService.CheckAndSetWebServiceAvailability();

            if (sessionData.ConnectionAvailable && !isBusy)
            {
                try
                {
                    isBusy = true;

                    // The handlers run in this order. An exception in one skips the rest for this
                    // tick, and they are tried again on the next tick.
                    await logService.HandleLogEntries();

                    await hipService.HandleHIPEntries();

                    await toolCheckService.HandleToolCheckEntries();

                    await diagnosticDataService.HandleDiagnosticToolData();

                    await diagnosticDataService.HandleDiagnosticToolLogs();

                    await diagnosticDataService.HandleDiagnosticBatteryData();

                    await hipService.HandleOpenAndCloseTimes();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, nameof(SynchronisationService));
                }
                finally
                {
                    // Clearing the flag here lets the next tick run even after a failed pass.
                    isBusy = false;
                }
            }
        }

        public void StopSynchronisationTimer()
        {
            // Stopping does not cancel a pass already in progress; that pass finishes on its own.
            if (synchronisationTimer != null)
            {
                synchronisationTimer.Stop();
                synchronisationTimer.Dispose();
            }
        }

        public void Dispose()
        {
            StopSynchronisationTimer();
        }
    }
}
