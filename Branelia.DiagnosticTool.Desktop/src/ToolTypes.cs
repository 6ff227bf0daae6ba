/*
 * Kinds of tool handled: battery or rescue tool.
 */
namespace Branelia.DiagnosticTool.Desktop
{
    public enum ToolTypes
    {
        Battery,
        RescueTool
    }
}
