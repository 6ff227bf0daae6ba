/*
 * Runs a background polling loop over the HDQ interface reached through ToolService. The loop
 * tracks whether the interface, the rescue tool and the battery answer, publishes presence changes
 * and polled data through the MVVM Light default Messenger, and serves interval subscriptions kept
 * in a SubscriptionManager. After construction, Start launches the loop on a BackgroundWorker.
 * Pause and Resume hold and release it through an AutoResetEvent, and Stop or Dispose end it.
 * FetchValuesDirectly and SendCommand use the same ToolService from the caller's thread.
 */
using Branelia.DiagnosticTool.HDQ.Extensions;
using GalaSoft.MvvmLight.Messaging;
using Branelia.DiagnosticTool.HDQ.Messages;
using Branelia.DiagnosticTool.HDQ.ToolCommands;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Branelia.DiagnosticTool.HDQ
{
	public class RescueToolService : IDisposable
	{
		private BackgroundWorker worker;
		private ToolDefinitionProvider toolDefinitionProvider;
		private ToolService toolService;
		/// <summary>
		/// Maps a tool name to whether it last answered. It is seeded false for every known tool
		/// and cleared when the interface disappears; NotifyIfPresenceChanged adds entries back.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, bool> toolPresence;
		private SubscriptionManager subscriptions;
		/// <summary>
		/// The paused loop blocks on this event; Resume and Stop set it.
		/// </summary>
		private AutoResetEvent autoReset;

		public bool IsWorkerPaused { get; private set; }
		/// <summary>
		/// Pause request that the loop picks up at the start of its next pass.
		/// </summary>
		private bool workerPausing = false;

		/// <summary>
		/// Stays null until the first pass, so the first availability result is always announced.
		/// </summary>
		private bool? interfaceWasPresent = null;
		/// <summary>
		/// Time of the last presence check; null forces a check on the first pass.
		/// </summary>
		private DateTimeOffset? lastPresenceCheck = null;

		public RescueToolService(ToolDefinitionProvider toolDefinitions, ToolModelInfoProvider toolModelInfoProvider, ToolCommandInfoProvider toolCommandInfoProvider, ToolDataSerializer toolDataSerializer)
		{
			subscriptions = new SubscriptionManager();

			worker = new BackgroundWorker();
			worker.DoWork += Bgw_DoWork;
			worker.RunWorkerCompleted += Bgw_RunWorkerCompleted;
			worker.WorkerSupportsCancellation = true;

			autoReset = new AutoResetEvent(false);

			toolDefinitionProvider = toolDefinitions;
			toolService = new ToolService(toolDefinitions, toolModelInfoProvider, toolCommandInfoProvider, toolDataSerializer);
			toolService.ToolInterfaceEvent += ToolService_ToolInterfaceEvent;
			toolPresence = new System.Collections.Generic.Dictionary<string, bool>();
			foreach (string knownTool in toolService.GetKnownTools())
			{
				toolPresence[knownTool] = false;
			}
		}

		public void Start()
		{
			worker.RunWorkerAsync();
		}

		public void Stop()
		{
			worker.CancelAsync();
			// A paused worker waits for Resume's signal; it is woken so it sees the cancellation.
			autoReset.Set();
		}

		// NOTE: Pauses not nestable
		public void Pause()
		{
			// NOTE: IsWorkerPaused won't be true until the request is actually executed.
			workerPausing = true;
		}

		/// <summary>
		/// Passing null models marks both tools absent, and a message is sent only for a tool not
		/// already recorded as absent.
		/// </summary>
		public void CloseHDQInterface()
		{
			toolService.EnsureHDQServiceOffline();
			NotifyIfPresenceChanged<BatteryPresenceCheck>(null);
			NotifyIfPresenceChanged<RescueToolPresenceCheck>(null);
		}

		public string GetComPort()
		{
			return toolService.GetComPort();
		}

		public void Resume()
		{
			IsWorkerPaused = false;
			autoReset.Set();
		}


		public void Subscribe<T>(uint interval, Guid token, int? iterations = null)
		{
			subscriptions.Subscribe<T>(interval, token, iterations);
		}

		public void Unsubscribe<T>(Guid? token)
		{
			subscriptions.Unsubscribe<T>(token);
		}

		/// <summary>
		/// Returns default when the service is unavailable. Otherwise it makes up to 5 attempts;
		/// after each null result it runs both presence checks with sleeps of 2, 2 and 200 ms. The
		/// worst case therefore waits about 5 × 204 = 1020 ms plus fetch time before returning
		/// default.
		/// </summary>
		public T FetchValuesDirectly<T>() where T: IToolModel
		{

			if (!toolService.EnsureHDQServiceAvailable())
			{
				return default;
			}

			int maxTries = 5;

			for (int attempt = 0; attempt < maxTries; ++attempt)
			{
				T res = (T)toolService.FetchValues<T>();
				if (res == null)
				{
					// Try pausing for a bit and checking for tool presence
					System.Threading.Thread.Sleep(2);
					CheckToolPresence();
					System.Threading.Thread.Sleep(2);
					CheckBatteryPresence();
					// Give the tool a chance to power up.
					System.Threading.Thread.Sleep(200);
				}
				else
				{
					return res;
				}
			}
			return default;

		}

		/// <summary>
		/// Returns default(T) without sending when the HDQ service cannot be made available.
		/// </summary>
		public T SendCommand<T>(IToolCommand<T> command)
		{
			if (!toolService.EnsureHDQServiceAvailable())
			{
				return default;
			}

			return toolService.SendCommand<T>(command);

		}

		public void RequestPresenceReport()
		{
			// Enumerates a copy of the map, then reads each value from the live toolPresence when
			// sending.
			foreach (var toolName in toolPresence.ToDictionary(x => x.Key, x => x.Value).Keys)
			{
				SendPresenceMessage(toolName, toolPresence[toolName]);
			}
		}

		private void Bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{

		}

		/// <summary>
		/// A null model from the fetch counts as "rescue tool absent".
		/// </summary>
		private void CheckToolPresence()
		{
			
			IToolModel res = toolService.FetchValues<RescueToolPresenceCheck>();
			NotifyIfPresenceChanged<RescueToolPresenceCheck>(res);			
		}

		/// <summary>
		/// A null model from the fetch counts as "battery absent".
		/// </summary>
		private void CheckBatteryPresence()
		{

			IToolModel res = toolService.FetchValues<BatteryPresenceCheck>();
			NotifyIfPresenceChanged<BatteryPresenceCheck>(res);
		}

		/// <summary>
		/// Repeats until cancellation. Each pass first honours a pending pause. Then, if the
		/// interface is available, it announces the interface, checks presence at most once per
		/// second and, while either tool is present, serves due subscriptions. Otherwise it
		/// announces the loss, clears presence and waits 100 ms. Exceptions are logged and the loop
		/// goes on.
		/// </summary>
		private void Bgw_DoWork(object sender, DoWorkEventArgs e)
		{
			// One command instance is reused for every enable request in this loop.
			EnableToolCommand enableToolCommand = new EnableToolCommand();

			while (!worker.CancellationPending)
			{
				try
				{

					// IsWorkerPaused becomes true only here, once the loop actually reaches the
					// wait.
					if (workerPausing == true)
					{
						IsWorkerPaused = true;
						workerPausing = false;
						autoReset.WaitOne();
					}	


					if (toolService.EnsureHDQServiceAvailable())
					{
						// Announces only on the first pass or on a change from absent to present.
						if (!interfaceWasPresent.HasValue || interfaceWasPresent == false)
						{
							interfaceWasPresent = true;
							SendPresenceMessage("HDQ interface (COM port)", true);
						}
						bool presenceChecked = false;
						// Presence is checked at most once per second. presenceChecked records
						// that this pass already spent time on those checks.
						if (!lastPresenceCheck.HasValue || lastPresenceCheck.Value.IsAgo(1000))
						{
							presenceChecked = true;
							lastPresenceCheck = DateTimeOffset.Now;
							
							CheckToolPresence();

							System.Threading.Thread.Sleep(10);

							CheckBatteryPresence();

						}



						// Subscriptions are served only while the rescue tool or the battery
						// answers.
						if (toolPresence[ToolNames.RescueTool] ||
							toolPresence[ToolNames.Battery])
						{

							// When the battery is absent, the enable command is sent on every
							// pass, between two 100 ms sleeps.
							if (!toolPresence[ToolNames.Battery])
							{
								System.Threading.Thread.Sleep(100);

								toolService.SendCommand(enableToolCommand);

								System.Threading.Thread.Sleep(100);

							}

							// Due subscriptions come grouped by data type, so each type is fetched
							// once per pass and sent to all of its tokens.
							var dueSubscriptions = subscriptions.GetDue();

							if (dueSubscriptions.Count > 0)
							{
								foreach (var s in dueSubscriptions)
								{
									System.Threading.Thread.Sleep(5);
									IToolModel toolModel = toolService.FetchValues(s.DataType);
									if (toolModel != null)
									{
										SendDataMessage(toolModel, s.Targets);
									}
								}
								// Every group that was due is restamped and its iterations
								// counted, including groups whose fetch returned null.
								subscriptions.Update(dueSubscriptions);
							}
							else if (!presenceChecked)
							{
								// If there was no subscription to act on AND
								// we didn't periodically check for tool presence before
								System.Threading.Thread.Sleep(5);
							}
						}
						
					}
					else
					{
						if (!interfaceWasPresent.HasValue || interfaceWasPresent == true)
						{
							interfaceWasPresent = false;
							SendPresenceMessage("HDQ interface (COM port)", false);
							// With the map empty, NotifyIfPresenceChanged treats the next result
							// for each tool as a change and announces it.
							toolPresence.Clear();
						}
						
						System.Threading.Thread.Sleep(100);
					}
				}
				catch (Exception ex)
				{
					// Logging here keeps a single failed pass from ending the loop.
					Serilog.Log.Logger.Error(ex, "HDQ background worker");
				}
			}
		}

		private void ToolPresent(string toolName)
		{
			if (toolName == "Rescue tool")
			{
				
			} else if (toolName == "Battery")
			{

			}
		}

		/// <summary>
		/// A null token list broadcasts the message once; otherwise it is sent once per token,
		/// reaching only recipients registered with that token.
		/// </summary>
		private void SendDataMessage(IToolModel toolModel, System.Collections.Generic.IEnumerable<Guid> tokens)
		{
			if (toolModel != null)
			{
				ToolDataMessage msg = new ToolDataMessage(toolModel.GetToolName(), toolModel);
				if (tokens == null)
				{

					Messenger.Default.Send(msg);

				}
				else
				{
					foreach (Guid t in tokens)
					{
						Messenger.Default.Send(msg, t);
					}
				}
			}
		}

		/// <summary>
		/// A tool missing from the map, or a stored value that differs from the new one, triggers
		/// an update and a message. Example: stored true and a null model give true ^ false = true,
		/// so false is stored and "absent" is sent.
		/// </summary>
		private void NotifyIfPresenceChanged<T>(IToolModel toolModel)
		{
			bool toolIsPresent = toolModel != null;
			string toolName = typeof(T).GetToolName();
			if (!toolPresence.ContainsKey(toolName) ||
				(toolPresence[toolName] ^ toolIsPresent))
			{
				toolPresence[toolName] = toolIsPresent;
				SendPresenceMessage(toolName, toolIsPresent);

				if (toolIsPresent == true)
				{
					ToolPresent(toolName);
				}
			}
		}

		private void SendPresenceMessage(string toolName, bool toolIsPresent)
		{
			ToolPresenceChangedMessage msg = new ToolPresenceChangedMessage(toolName, toolIsPresent);
			Messenger.Default.Send(msg);
		}

		private void ToolService_ToolInterfaceEvent(object sender, ToolInterfaceEventArgs e)
		{

		}

		public void DumpSubscriptions()
		{
			subscriptions.Dump();
		}

		/// <summary>
		/// Signals cancellation and wakes a paused loop through Stop, then disposes the worker.
		/// </summary>
		public void Dispose()
		{
			Stop();
			worker.Dispose();
		}
	}
}
