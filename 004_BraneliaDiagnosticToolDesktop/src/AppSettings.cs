using System.Configuration;
using System.IO;
using Branelia.DiagnosticTool.Essentials;

namespace Branelia.DiagnosticTool.Desktop
{
    /// <summary>
    /// Settings of the program: the SQLite database in the program's data folder (foreign keys on, so
    /// deleting a row deletes its child rows) and the web API address from App.config.
    /// </summary>
    public static class AppSettings
    {
        public const string DatabaseFile = "BraneliaDiagnosticTool.db";

        public static string ConnectionString => $"Data Source={Path.Combine(LocalDataProvider.GetRoot(), DatabaseFile)};Foreign Keys=True";

        public static string ApiBaseAddress { get; set; } = ConfigurationManager.AppSettings["ApiBaseAddress"];
    }
}
