/*
 * Compiles HIP diagnostic scripts from files under HIP/Data with HIPDiagnosticBuilder and
 * HIPDiagnosticCompiler, then follows what they send on the default Messenger under a token.
 * HIPDiagnosticTests covers a question script's pass and fail paths, a restart after Stop, and the
 * error thrown for a script that does not compile. HIPDiagnosticToolTests reuses a
 * HIPDiagnosticTests instance inside a using block for its Build and its cleanup of Messenger
 * registrations. It also registers a RescueToolService in SimpleIoc beside the adapter process, so
 * a script can read pressure and battery values through it.
 */
using System;
using System.IO;
using System.Threading;
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HIP.Enums;
using Branelia.DiagnosticTool.HIP.Messages;
using Branelia.DiagnosticTool.HIP.Model;
using Branelia.DiagnosticTool.HIP.RuntimeCompile;
using Branelia.DiagnosticTool.HIP.ScriptModels;
using Branelia.DiagnosticTool.Tests.HDQ;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.HIP
{
    /// <summary>
    /// Builds diagnostic scripts as the inspection observables do and follows their messages under
    /// the observable's token.
    /// </summary>
    public class HIPDiagnosticTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test has its own token and never
        /// gets another test's diagnostic messages.
        /// </summary>
        private readonly Guid token = Guid.NewGuid();
        private readonly HIPDiagnosticBuilder builder = new HIPDiagnosticBuilder(new HIPDiagnosticCompiler());

        internal HIPDiagnostic Build(string scriptFile)
        {
            var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HIP", "Data", scriptFile));
            // Every script is built with the same token and the same fixed arguments, so the tests
            // differ only in the script file.
            return builder.Build(script, token, 2000, 3000, "Cutter", false);
        }

        /// <summary>
        /// All handlers in this class use this instance as recipient, so this single call removes
        /// them whatever token they were registered under.
        /// </summary>
        public void Dispose() => Messenger.Default.Unregister(this);

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void QuestionScriptPassesOrFailsOnTheAnswer(bool answer)
        {
            var diagnostic = Build("QuestionDiagnostic.txt");
            // The instruction is expected before the question, so it is read only after asked is
            // signalled.
            string instruction = null;
            var asked = new ManualResetEventSlim();
            DiagnosticPassOrFailMessage result = null;
            var finished = new ManualResetEventSlim();
            Messenger.Default.Register<DiagnosticSetInstructionMessage>(this, token, m => instruction = m.Instruction);
            Messenger.Default.Register<DiagnosticSetUserQuestionMessage>(this, token, m => asked.Set());
            Messenger.Default.Register<DiagnosticPassOrFailMessage>(this, token, m => { result = m; finished.Set(); });

            diagnostic.Start();
            Assert.True(asked.Wait(10000));
            Assert.Equal("Open the tool fully", instruction);
            // No result may arrive before the answer, which shows the script really waits on the
            // question.
            Assert.False(finished.IsSet);
            diagnostic.AnswerQuestion(answer);

            Assert.True(finished.Wait(10000));
            // The result follows the answer: true gives a pass, false a fail.
            Assert.Equal(answer, result.Passed);
        }

        [Fact]
        public void StopEndsARunningDiagnosticWithoutAResultAndItCanStartAgain()
        {
            var diagnostic = Build("QuestionDiagnostic.txt");
            // An AutoResetEvent clears itself after each wait, so the second WaitOne needs a new
            // question. A set manual event would let it pass at once.
            var asked = new AutoResetEvent(false);
            var results = 0;
            var finished = new ManualResetEventSlim();
            Messenger.Default.Register<DiagnosticSetUserQuestionMessage>(this, token, m => asked.Set());
            Messenger.Default.Register<DiagnosticPassOrFailMessage>(this, token, m => { results++; finished.Set(); });

            diagnostic.Start();
            Assert.True(asked.WaitOne(10000));
            diagnostic.Stop();
            // Stop ends the run without sending a DiagnosticPassOrFailMessage.
            Assert.Equal(0, results);

            // The page reuses the built diagnostic when the user starts it again.
            diagnostic.Start();
            Assert.True(asked.WaitOne(10000));
            diagnostic.AnswerQuestion(true);
            Assert.True(finished.Wait(10000));
            // There is exactly one result across both runs, so the stopped run added none.
            Assert.Equal(1, results);
        }

        [Fact]
        public void ScriptThatDoesNotCompileThrowsWithTheCompilerErrors()
        {
            // Build throws during compilation, before the diagnostic is ever started.
            var error = Assert.Throws<DynamicCompilationErrorException>(() => Build("BrokenDiagnostic.txt"));
            // CS0103 is the C# compiler's error for a name that does not exist in the current
            // context. The message must carry both the code and the unknown name.
            Assert.Contains("CS0103", error.Message);
            Assert.Contains("pressureIsInRange", error.Message);
        }
    }

    /// <summary>
    /// A script reading the tool through the RescueToolService the program registers, against the
    /// adapter stand-in (stubs/hdq/state.json: pressure 350, tool state 1).
    /// </summary>
    [Collection("HDQ adapter")]
    public class HIPDiagnosticToolTests
    {
        [Fact]
        public void ScriptReadsTheToolAndPassesWhenThePressureIsInRange()
        {
            // The HIPDiagnosticTests instance supplies Build and its token, and its Dispose
            // unregisters the handlers registered below with it as recipient.
            using (var tests = new HIPDiagnosticTests())
            using (new HDQStandIn())
            using (var service = HDQStandIn.CreateService())
            {
                // The script gets the service from SimpleIoc.Default. The finally block
                // unregisters it, so later tests do not get this disposed instance.
                SimpleIoc.Default.Register(() => service);
                try
                {
                    var diagnostic = tests.Build("PressureDiagnostic.txt");
                    var icon = HandleStatus.None;
                    double gauge = 0;
                    DiagnosticSnapShotsMessage snapShots = null;
                    DiagnosticPassOrFailMessage result = null;
                    var finished = new ManualResetEventSlim();
                    Messenger.Default.Register<DiagnosticSetInstructionIconMessage>(tests, diagnostic.Token, m => icon = m.HandleStatus);
                    Messenger.Default.Register<DiagnosticUpdatePressureGauge>(tests, diagnostic.Token, m => gauge = m.Pressure);
                    // This registration has no token, so it catches any
                    // DiagnosticSnapShotsMessage, not only those of this diagnostic.
                    Messenger.Default.Register<DiagnosticSnapShotsMessage>(tests, m => snapShots = m);
                    Messenger.Default.Register<DiagnosticPassOrFailMessage>(tests, diagnostic.Token, m => { result = m; finished.Set(); });
                    // The service is started before the diagnostic, so tool values are already
                    // flowing when the script first reads them.
                    service.Start();

                    diagnostic.Start();

                    // The wait is longer than in the question tests because the script waits for
                    // values to come from the adapter.
                    Assert.True(finished.Wait(30000));
                    Assert.True(result.Passed);
                    Assert.Equal(HandleStatus.Idle, icon);
                    // 350 is the pressure held in state.json; the gauge shows it unchanged.
                    Assert.Equal(350, gauge);
                    Assert.Equal(350, snapShots.SnapShots[0].Tool.Pressure);
                    // The snapshot holds tool and battery values together; 298 is the battery
                    // temperature that RescueToolServiceTests also reads.
                    Assert.Equal(298, snapShots.SnapShots[0].Battery.Temperature);
                }
                finally
                {
                    // The registration is removed even if an assertion above fails.
                    SimpleIoc.Default.Unregister<RescueToolService>();
                }
            }
        }
    }
}
