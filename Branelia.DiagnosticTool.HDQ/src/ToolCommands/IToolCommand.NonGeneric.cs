namespace Branelia.DiagnosticTool.HDQ.ToolCommands
{
    /// <summary>
    /// A command written to a tool; its class carries [HDQTool] and its Value [HDQParameter].
    /// </summary>
    public interface IToolCommand
    {
    }
}
