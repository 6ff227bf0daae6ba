/*
 * Resource keys for the status icons that ToolLog.StatusImage looks up.
 */
namespace Branelia.DiagnosticTool.Desktop.DataAccess.Models
{
    public static class ImageSource
    {
        public static string OkSource = "STATUS_OK";

        public static string FailSource = "STATUS_ERROR";

        public static string WarningSource = "STATUS_WARNING";
    }
}
