using System;
using System.IO;
using Branelia.DiagnosticTool.Essentials;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Desktop
{
    /// <summary>
    /// A fresh, empty data folder for one test: LocalDataProvider.GetRoot() (and so the database
    /// AppSettings.ConnectionString names) points into a new temporary folder until Dispose, which
    /// deletes it. The database is created, schema and first-start rows, by the first SDTContext
    /// used, as at a first start. The folder is process-wide, so a test using it joins
    /// [Collection(TestDataFolder.Collection)] and no two such tests run at once; so do tests that set
    /// the desktop's static settings (AppSettings.ApiBaseAddress and the like).
    /// Under Mono the local application data folder follows XDG_DATA_HOME.
    /// </summary>
    public sealed class TestDataFolder : IDisposable
    {
        public const string Collection = "Desktop data folder";

        private readonly string home = Path.Combine(Path.GetTempPath(), "branelia-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public TestDataFolder()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            Root = LocalDataProvider.GetRoot();
        }

        /// <summary>The data folder, LocalDataProvider.GetRoot().</summary>
        public string Root { get; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            try { Directory.Delete(home, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition(TestDataFolder.Collection)]
    public class TestDataFolderCollection
    {
    }
}
