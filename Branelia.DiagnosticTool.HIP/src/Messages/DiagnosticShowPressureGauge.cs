/*
 * Memberless class with no data, so only its type matters.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticShowPressureGauge
    {
    }
}
