/*
 * Measurement systems a Settings row can choose; Metric is zero.
 */
namespace Branelia.DiagnosticTool.Desktop.DataAccess.Enums {
    public enum UnitType {
        Metric,
        Imperial
    }
}
