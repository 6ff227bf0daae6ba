/*
 * Six battery tile kinds, numbered 0 to 5 in declared order.
 */
namespace Branelia.DiagnosticTool.Desktop.DataAccess.Enums {
    public enum BatteryTileType {
        StateOfCharge,
        StateOfHealth,
        BatteryTemperature,
        CycleCount,
        BatteryStatus,
        Software
    }
}
