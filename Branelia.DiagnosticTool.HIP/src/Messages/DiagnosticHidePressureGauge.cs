/*
 * Empty class with no members, so only its type carries meaning.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticHidePressureGauge
    {
    }
}
