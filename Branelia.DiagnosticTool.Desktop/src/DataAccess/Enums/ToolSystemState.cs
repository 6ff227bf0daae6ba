/*
 * Tool operating states, from switched off and idle through speeds and directions to stalled and
 * error.
 */
namespace Branelia.DiagnosticTool.Desktop.DataAccess.Enums
{
    public enum ToolSystemState
    {
        SWITCHED_OFF,
        IDLE,
        LOWSPEED_CW,
        HIGHSPEED_CW,
        LOWSPEED_CCW,
        HIGHSPEED_CCW,
        HIGHSPEED_UNKNOWN,
        STALLED,
        ERROR
    }

}
