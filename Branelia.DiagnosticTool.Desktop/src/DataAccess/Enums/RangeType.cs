/*
 * Kinds of range log; RangeTypeLog.Type holds one of these.
 */
namespace Branelia.DiagnosticTool.Desktop.DataAccess.Enums {
    public enum RangeType {
        PowerLog,
        OldPowerLog,
        PressureLog
    }
}
