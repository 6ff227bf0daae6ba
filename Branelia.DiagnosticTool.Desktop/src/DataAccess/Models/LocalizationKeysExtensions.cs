using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Models
{
    public static class LocalizationKeysExtensions
    {
        /// <summary>
        /// The translation whose key is the member's name, or null.
        /// </summary>
        public static object GetResource(this GlobalizedApplication application, LocalizationKeys key) => application.GetResource(key.ToString());
    }
}
