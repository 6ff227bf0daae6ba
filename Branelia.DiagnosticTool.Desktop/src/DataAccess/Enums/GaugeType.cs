/*
 * Eleven gauge kinds covering temperatures, pressure, RPM, performance, power, gear, voltage and
 * current.
 */
namespace Branelia.DiagnosticTool.Desktop.DataAccess.Enums
{
    public enum GaugeType
    {
        OilTemperature,
        BridgeTemperature,
        BatteryTemperature,
        MotorTemperature,
        PressureSensor,
        RPM,
        PerformanceLevel,
        Power,
        GearPosition,
        Voltage,
        Current
    }
}
