/*
 * Checks that CheckAndSetWebServiceAvailability writes the web service's reachability into the
 * shared SessionData. It must be true against a running WebApiStandIn, then false against a
 * loopback port nothing listens on.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Branelia.DiagnosticTool.Desktop;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Stubs;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Desktop
{
    /// <summary>
    /// The desktop's web API service, as the start and every synchronisation pass use it, against the
    /// web API stand-in on a free loopback port.
    /// </summary>
    [Collection(TestDataFolder.Collection)]
    public class ApiServiceTests
    {
        [Fact]
        public async Task ConnectionAvailableFollowsTheWebService()
        {
            var sessionData = new SessionData();
            using (var standIn = new WebApiStandIn("webapi-data.json"))
            {
                standIn.Start();
                AppSettings.ApiBaseAddress = standIn.BaseUrl;
                using (var apiService = new ApiService(sessionData))
                {
                    await apiService.CheckAndSetWebServiceAvailability();
                }
            }
            Assert.True(sessionData.ConnectionAvailable);

            // Binding port 0 lets the operating system pick a free loopback port. Stopping the
            // listener at once leaves that port closed, so the connection is refused rather than
            // left waiting.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            AppSettings.ApiBaseAddress = $"http://127.0.0.1:{closedPort}/";
            using (var apiService = new ApiService(sessionData))
            {
                await apiService.CheckAndSetWebServiceAvailability();
            }
            // The same SessionData is reused, so this also shows the flag is turned back from true
            // to false.
            Assert.False(sessionData.ConnectionAvailable);
        }
    }
}
