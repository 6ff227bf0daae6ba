/*
 * Tool name constants; rescuetool and battery match the strings written in the HDQTool attributes.
 */
namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    public static class ToolNames
    {
        public const string HDQInterface = "hdqinterface";
        public const string RescueTool = "rescuetool";
        public const string Battery = "battery";
    }
}
