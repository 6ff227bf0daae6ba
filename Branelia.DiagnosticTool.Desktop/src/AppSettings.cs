using System.Configuration;
using System.IO;
using Branelia.DiagnosticTool.Essentials;

namespace Branelia.DiagnosticTool.Desktop
{
    /// <summary>
    /// Settings of the program: the SQLite database in the program's data folder (foreign keys on, so
    /// deleting a row deletes its child rows), the web API and sign-in portal addresses from App.config.
    /// </summary>
    public static class AppSettings
    {
        public const string DatabaseFile = "BraneliaDiagnosticTool.db";

        public static string ConnectionString => $"Data Source={Path.Combine(LocalDataProvider.GetRoot(), DatabaseFile)};Foreign Keys=True";

        public static string ApiBaseAddress { get; set; } = ConfigurationManager.AppSettings["ApiBaseAddress"];

        /// <summary>The sign-in portal (SSOservice): setting "SSOPortalAddress", else the maker's.</summary>
        public static string SSOPortalAddress { get; set; } = ConfigurationManager.AppSettings["SSOPortalAddress"] ?? "https://openid.syncforce.com";

        /// <summary>The identity provider the portal is told (setting "SSOProviderUrl"), else the maker's.</summary>
        public static string SSOProviderUrl { get; set; } = ConfigurationManager.AppSettings["SSOProviderUrl"] ?? "https://branelia.syncforce.com/oi";
    }
}
