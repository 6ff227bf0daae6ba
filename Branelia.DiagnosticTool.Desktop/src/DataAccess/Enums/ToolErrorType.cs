/// ERRORS ENUM STARTS

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Enums
{
    public enum ToolErrorType
    {
        /// <summary>
        /// Explicit zero, so an unset Status in DiagnosticToolLog or LogDefinition reads as
        /// No_Error; later members count up from here by one.
        /// </summary>
        No_Error = 0,
        Auto_Off_Timeout,
        Undervoltage_Error,
        Overvoltage_Error,
        Soft_Start_Error,
        TI_FOC_Error,
        Driver_IC_Error,
        Main_Switch_Off,  
        Driver_Power_fail,
        Overtemperature_Error,
        Service_Indication,                  
        Hall_Sensor_Error,
        Stall_Error,
        Overpressure_Error,
        ControlHandle_Error,
        Pressure_Sensor_Error,
        Overcurrent_Error,
        Config_Error,
        Watchdog_Error,
        HW_Watchdog_Error,
        Self_Diagnostic_Error,
        Pressure_Limiter_Error,
        Mot_Temp_Sensor_Error,
        Efficiency_Error,
        Torque_Stall_Error,
        Driver2_IC_error,
        /// <summary>
        /// Equals 26, the number of members before it; values are positional, so inserting or
        /// reordering members changes every number after the change.
        /// </summary>
        ESC_numErrorCodes
    };
}
/// ERRORS ENUM ENDS
