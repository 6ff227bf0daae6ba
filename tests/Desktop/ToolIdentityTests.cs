/*
 * Checks the identity change of a tool. ApiService asks the web API whether an article and serial
 * are registered and records the old and new identity as a mutation; the HDQ service then writes
 * the new article, serial and revision to the tool. The writes need the worker paused and
 * confirmed paused, and after Resume the next characteristics read must show the new values.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.HDQ.ToolCommands;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.Stubs;
using Branelia.DiagnosticTool.Tests.HDQ;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Desktop
{
    /// <summary>
    /// Writing article, revision and serial to the tool: the registry check and the mutation as
    /// BraneliaArticleInput makes them through ApiService, then the writes DashboardViewModel makes
    /// on its ToolCredentialsMessage, against the web API and HDQ adapter stand-ins. Alone, as the
    /// web API address is process-wide too.
    /// </summary>
    [Collection(AdapterAndDataFolderCollection.Name)]
    public class ToolIdentityTests
    {
        [Fact]
        public async Task TakenIdentityIsRefusedAndAFreeOneIsRecordedAndWrittenToTheTool()
        {
            using (var webApi = new WebApiStandIn("webapi-data.json"))
            {
                webApi.Start();
                AppSettings.ApiBaseAddress = webApi.BaseUrl;
                using (var apiService = new ApiService(new SessionData()))
                {
                    // Registered already: the input shows the record and stops.
                    Assert.NotNull(await apiService.CheckRescueToolExist("200456", "0001"));
                    // Not registered: the input takes the 404 as free.
                    var free = await Assert.ThrowsAsync<ApiException<RemoteServiceErrorResponse>>(() => apiService.CheckRescueToolExist("300789", "SN-42"));
                    // The free case arrives as an ApiException with StatusCode 404, not as a null
                    // result.
                    Assert.Equal(404, free.StatusCode);

                    using (new HDQStandIn())
                    using (var service = HDQStandIn.CreateService())
                    {
                        service.Start();
                        var old = RescueToolServiceTests.Receive<RescueToolCharacteristics>(service);
                        // The old values come from the tool itself, read before the change.
                        var mutation = new CreateUpdateArticleRevisionSerialMutationDto
                        {
                            OldArticleNumber = old.ArticleNumber,
                            OldRevisionNumber = old.Revision,
                            OldSerialNumber = old.SerialNumber,
                            NewArticleNumber = "300789",
                            NewRevisionNumber = "C",
                            NewSerialNumber = "SN-42"
                        };
                        await apiService.CreateArticleRevisionSerialMutationAsync(mutation);
                        // The server keeps posted bodies by path, and Single requires exactly one
                        // mutation posted. The check below shows that the old identity is the
                        // tool's current one.
                        var recorded = (CreateUpdateArticleRevisionSerialMutationDto)webApi.Data.Posted["/api/app/article-revision-serial-mutation"].Single();
                        Assert.Equal(("ART-100200", "SN-0001234", "300789", "SN-42"),
                            (recorded.OldArticleNumber, recorded.OldSerialNumber, recorded.NewArticleNumber, recorded.NewSerialNumber));

                        // DashboardViewModel.HandleToolCredentials
                        service.Pause();
                        // Waiting for IsWorkerPaused keeps the polling worker off the adapter
                        // while the three commands run.
                        while (!service.IsWorkerPaused)
                        {
                            Thread.Sleep(30);
                        }
                        service.SendCommand(new SetArticleNumberCommand(mutation.NewArticleNumber));
                        service.SendCommand(new SetSerialNumberCommand(mutation.NewSerialNumber));
                        service.SendCommand(new SetRevisionCommand(mutation.NewRevisionNumber));
                        service.Resume();

                        // The first characteristics received after Resume must already carry all
                        // three new values.
                        var written = RescueToolServiceTests.Receive<RescueToolCharacteristics>(service);
                        Assert.Equal(("300789", "SN-42", "C"), (written.ArticleNumber, written.SerialNumber, written.Revision));
                    }
                }
            }
        }
    }
}
