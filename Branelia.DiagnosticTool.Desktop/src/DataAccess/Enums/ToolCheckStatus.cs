/*
 * Outcomes of a tool check: failed, passed, or passed with errors.
 */
namespace Branelia.DiagnosticTool.Desktop.DataAccess.Enums {
    public enum ToolCheckStatus {
        Failed,
        Passed,
        PassedWithErrors
    }
}
