/*
 * Memberless class: it carries no data, so its type alone matters.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticHideProgressMessage
    {
    }
}
