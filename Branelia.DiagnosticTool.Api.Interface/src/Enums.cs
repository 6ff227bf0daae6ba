namespace Branelia.DiagnosticTool.Api.Interface
{
    using System = global::System;

    #pragma warning disable 1591

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public enum FirmwareType
    {
        ESC = 0,
        Battery = 1,
        BluetoothDongle = 2,
        Handheld = 3,
        HandheldUI = 4,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public enum PatternType
    {
        Int = 0,
        UChar = 1,
        Float = 2,
        Double = 3,
        String = 4,
        String16 = 5,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public enum RangeType
    {
        PowerLog = 0,
        OldPowerLog = 1,
        PressureLog = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public enum ToolCheckStatus
    {
        Failed = 0,
        Passed = 1,
        PassedWithErrors = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public enum ToolErrorType
    {
        No_Error = 0,
        Auto_Off_Timeout = 1,
        Undervoltage_Error = 2,
        Overvoltage_Error = 3,
        Soft_Start_Error = 4,
        TI_FOC_Error = 5,
        Driver_IC_Error = 6,
        Main_Switch_Off = 7,
        Driver_Power_fail = 8,
        Overtemperature_Error = 9,
        Service_Indication = 10,
        Hall_Sensor_Error = 11,
        Stall_Error = 12,
        Overpressure_Error = 13,
        ControlHandle_Error = 14,
        Pressure_Sensor_Error = 15,
        Overcurrent_Error = 16,
        Config_Error = 17,
        Watchdog_Error = 18,
        HW_Watchdog_Error = 19,
        Self_Diagnostic_Error = 20,
        Pressure_Limiter_Error = 21,
        Mot_Temp_Sensor_Error = 22,
        Efficiency_Error = 23,
        Torque_Stall_Error = 24,
        Driver2_IC_error = 25,
        ESC_numErrorCodes = 26,
    }

    #pragma warning restore 1591
}
