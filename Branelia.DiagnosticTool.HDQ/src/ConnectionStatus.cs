/*
 * Two-value state of a link: Connected or Disconnected.
 */
namespace Branelia.DiagnosticTool.HDQ
{
    public enum ConnectionStatus
    {
        Connected,
        Disconnected
    }
}
