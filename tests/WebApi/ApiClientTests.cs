using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Stubs;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.WebApi
{
    /// <summary>
    /// The web API client against the stand-in of the maker's web API (stubs/webapi), started per test on a free
    /// loopback port and seeded from stubs/webapi/webapi-data.json.
    /// </summary>
    public class ApiClientTests : IDisposable
    {
        private readonly WebApiStandIn standIn = new WebApiStandIn("webapi-data.json");
        /// <summary>
        /// Kept as a field so a test can fetch URLs the API returns, and so Dispose can release it.
        /// </summary>
        private readonly HttpClient httpClient = new HttpClient();
        private readonly ApiClient client;

        public ApiClientTests()
        {
            standIn.Start();
            client = new ApiClient(standIn.BaseUrl, httpClient);
        }

        public void Dispose()
        {
            httpClient.Dispose();
            standIn.Dispose();
        }

        [Fact]
        public async Task PostedToolCheckIsStored()
        {
            await client.CreateToolCheckAsync(new CreateUpdateToolCheckDto
            {
                ArticleNumber = "200456",
                SerialNumber = "0001",
                Status = ToolCheckStatus.PassedWithErrors,
                SnapShots = new[] { new CreateUpdateToolCheckSnapShotDto { Pressure = 612.5, Rpm = 1400 } },
            }, CancellationToken.None);

            var stored = (CreateUpdateToolCheckDto)Assert.Single(standIn.Data.Posted["/api/app/tool-check"]);
            Assert.Equal("200456", stored.ArticleNumber);
            Assert.Equal(ToolCheckStatus.PassedWithErrors, stored.Status);
            Assert.Equal(612.5, Assert.Single(stored.SnapShots).Pressure);
        }

        [Fact]
        public async Task PostedHIPIsListedWithItsPdf()
        {
            var pdf = new byte[] { 0x25, 0x50, 0x44, 0x46, 1, 2, 3 };
            await client.WithPdfAsync(new CreateUpdateHIPDto { ArticleNumber = "200456", SerialNumber = "0001", Passed = true, Pdf = pdf, PdfName = "HIP_200456_0001.pdf", SavedDate = DateTimeOffset.UtcNow });

            // Asks for HIPs saved since a day ago; the single result is the HIP posted just
            // before.
            var hip = Assert.Single((await client.HIPAsync(DateTimeOffset.UtcNow.AddDays(-1), 1)).Items);
            Assert.Equal("HIP_200456_0001.pdf", hip.PdfName);
            Assert.True(hip.Passed);
            // The PDF URL must serve back the bytes that were uploaded.
            Assert.Equal(pdf, await httpClient.GetByteArrayAsync(hip.PdfUrl));
        }

        [Fact]
        public async Task NewerFirmwareIsListedInOrderAndDownloaded()
        {
            var newer = await client.NewerVersionsForAsync("100123", FirmwareType.Battery, "3", "1.0.0");

            // Only versions newer than 1.0.0 are listed, in ascending order.
            Assert.Equal(new[] { "1.1.0", "1.2.0" }, newer.Select(f => f.SwVersion));
            using (var file = await client.DownloadAsync(newer.Last()))
            using (var content = new MemoryStream())
            {
                await file.Stream.CopyToAsync(content);
                // The last, newest version must download as the seeded firmware-2.bin file.
                Assert.Equal(standIn.Data.Files["firmware-2.bin"], content.ToArray());
            }
        }

        [Fact]
        public async Task LookupOfAnUnknownRescueToolRaisesNotFound()
        {
            // The serial 9999 is not in the seed data, so the client raises an ApiException that
            // carries the error body.
            var ex = await Assert.ThrowsAsync<ApiException<RemoteServiceErrorResponse>>(() => client.RescueToolGETAsync("200456", "9999"));

            Assert.Equal(404, ex.StatusCode);
        }
    }
}
