using System.Configuration;
using System.IO;
using Branelia.DiagnosticTool.Essentials;

namespace Branelia.DiagnosticTool.Desktop
{
    /// <summary>
    /// Settings of the program: the SQLite database in the program's data folder and the web API
    /// address from App.config.
    /// </summary>
    public static class AppSettings
    {
        public const string DatabaseFile = "BraneliaDiagnosticTool.db";

        public static string ConnectionString => $"Data Source={Path.Combine(LocalDataProvider.GetRoot(), DatabaseFile)}";

        public static string ApiBaseAddress { get; set; } = ConfigurationManager.AppSettings["ApiBaseAddress"];
    }
}
