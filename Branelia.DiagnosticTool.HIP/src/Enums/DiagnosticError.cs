/*
 * Three failure kinds, each prefixed HIP: handle touched, connection lost, speed check failed.
 */
namespace Branelia.DiagnosticTool.HIP.Enums
{
    public enum DiagnosticError
    {
        HIP_UserTouchedHandle,
        HIP_LostConnection,
        HIP_SpeedCheckFailed
    }
}
