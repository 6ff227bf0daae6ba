/*
 * Severity levels that LogDefinition assigns to a ToolErrorType.
 */
namespace Branelia.DiagnosticTool.Desktop.DataAccess.Enums
{
    public enum StatusType
    {
        Error,
        Warning,
        Ok
    }
}
