using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.HIP.Messages;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Branelia.DiagnosticTool.HIP.Model
{
    /// <summary>
    /// Base of every compiled diagnostic script. The script's Run goes on a task of its own once
    /// Start is called; it drives the page only through the Diagnostic* messages, and its result
    /// goes out as DiagnosticPassOrFailMessage. A stopped run sends no result.
    /// </summary>
    public abstract class HIPDiagnostic
    {
        private CancellationTokenSource cancellation = new CancellationTokenSource();
        private BlockingCollection<bool> answers = new BlockingCollection<bool>();
        private Task running;

        protected HIPDiagnostic(Guid token, int openTime, int closeTime, string name, bool hasPressureSensor)
        {
            Token = token;
            OpenTime = openTime;
            CloseTime = closeTime;
            Name = name;
            HasPressureSensor = hasPressureSensor;
        }

        /// <summary>
        /// The page running this diagnostic registers its messages under this token.
        /// </summary>
        public Guid Token { get; private set; }
        public int OpenTime { get; private set; }
        public int CloseTime { get; private set; }
        public string Name { get; private set; }
        public bool HasPressureSensor { get; private set; }

        /// <summary>
        /// The script's steps. True passes the diagnostic, false fails it.
        /// </summary>
        protected abstract bool Run();

        public void Start()
        {
            cancellation = new CancellationTokenSource();
            answers = new BlockingCollection<bool>();
            var stopToken = cancellation.Token;
            running = Task.Run(() => Execute(stopToken));
        }

        /// <summary>
        /// Returns once the run has ended, so nothing of it reaches the page after an abort.
        /// </summary>
        public void Stop()
        {
            cancellation.Cancel();
            running?.Wait();
        }

        public void AnswerQuestion(bool answer)
        {
            answers.Add(answer);
        }

        private void Execute(CancellationToken stopToken)
        {
            bool passed;
            try
            {
                passed = Run();
            }
            catch (OperationCanceledException)
            {
                Log.Information("Diagnostic {Name} stopped", Name);
                return;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Diagnostic {Name} ended with an error", Name);
                passed = false;
            }

            if (!stopToken.IsCancellationRequested)
            {
                Send(new DiagnosticPassOrFailMessage(passed));
            }
        }

        /// <summary>
        /// Sends a message to the page running this diagnostic.
        /// </summary>
        protected void Send<TMessage>(TMessage message)
        {
            Messenger.Default.Send(message, Token);
        }

        /// <summary>
        /// Sends a message without the token: snapshots, pressure data and open and close times
        /// are collected by the inspection as a whole.
        /// </summary>
        protected void SendToAll<TMessage>(TMessage message)
        {
            Messenger.Default.Send(message);
        }

        /// <summary>
        /// Waits for the user's answer to the question sent before.
        /// </summary>
        protected bool WaitForAnswer()
        {
            return answers.Take(cancellation.Token);
        }

        protected void Wait(int milliseconds)
        {
            if (cancellation.Token.WaitHandle.WaitOne(milliseconds))
            {
                throw new OperationCanceledException(cancellation.Token);
            }
        }

        /// <summary>
        /// Reads a model from the tool or battery; null when it cannot be read.
        /// </summary>
        protected T FetchValues<T>() where T : IToolModel
        {
            var rescueToolService = SimpleIoc.Default.GetInstance<RescueToolService>();
            T values;
            // The worker is paused around the read, as the pages do around their commands, so its
            // own traffic to the tool does not interleave with this read.
            rescueToolService.Pause();
            try
            {
                while (!rescueToolService.IsWorkerPaused)
                {
                    Wait(30);
                }
                values = rescueToolService.FetchValuesDirectly<T>();
            }
            finally
            {
                rescueToolService.Resume();
            }
            cancellation.Token.ThrowIfCancellationRequested();
            return values;
        }
    }
}
