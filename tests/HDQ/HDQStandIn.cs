/*
 * Starts a socat process for each instance. socat creates a pseudo-terminal at the configured HDQ
 * port path and runs the Python hdq_adapter.py script on its other side, passing it the tool
 * definitions file from the test output folder, state.json and any extra options. The constructor
 * blocks until the script writes a line containing "ready" to stderr. Dispose kills socat and
 * deletes the port link, so tests wrap an instance in a using block around the service they
 * exercise.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using Branelia.DiagnosticTool.HDQ;

namespace Branelia.DiagnosticTool.Tests.HDQ
{
    /// <summary>
    /// Runs the HDQ adapter stand-in (stubs/hdq) behind a pseudo-terminal made by socat, linked
    /// where the "HDQInterfacePort" setting (tests/App.config) points.
    /// </summary>
    public sealed class HDQStandIn : IDisposable
    {
        /// <summary>
        /// This is the same AppSettings key HDQService reads, so the service opens the very link
        /// that socat creates.
        /// </summary>
        private readonly string port = ConfigurationManager.AppSettings[HDQService.PortSetting];
        private readonly Process socat;

        public HDQStandIn(string options = "")
        {
            var bin = Path.GetDirectoryName(typeof(HDQStandIn).Assembly.Location);
            // Goes four directories up from the test assembly's folder to reach stubs/hdq.
            var stubs = Path.Combine(bin, "..", "..", "..", "..", "stubs", "hdq");
            socat = Process.Start(new ProcessStartInfo("socat",
                $"PTY,link={port},raw,echo=0 \"EXEC:python3 {stubs}/hdq_adapter.py {bin}/{ToolDefinitionProvider.FileName} {stubs}/state.json {options},pty,raw,echo=0\"")
            { UseShellExecute = false, RedirectStandardError = true });
            // The stand-in says so on stderr once it answers; frames sent before would be answered late.
            var ready = Task.Run(() =>
            {
                string line;
                while ((line = socat.StandardError.ReadLine()) != null && !line.Contains("ready"))
                {
                }
                // This is false when stderr closes before any ready line, for instance when socat
                // or python3 cannot start, so the assertion below fails instead of waiting out the
                // timeout.
                return line != null;
            });
            Assert.True(ready.Wait(10000) && ready.Result, "HDQ adapter stand-in did not start");
        }

        public static RescueToolService CreateService()
        {
            var definitions = new ToolDefinitionProvider();
            return new RescueToolService(definitions, new ToolModelInfoProvider(definitions), new ToolCommandInfoProvider(definitions), new ToolDataSerializer());
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
            // socat has exited by now; removing the link leaves the port path free for the next
            // instance.
            File.Delete(port);
        }
    }
}
