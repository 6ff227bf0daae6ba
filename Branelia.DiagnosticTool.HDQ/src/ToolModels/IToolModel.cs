namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    /// <summary>
    /// A model read from a tool; its class carries [HDQTool] and its properties [HDQParameter].
    /// </summary>
    public interface IToolModel
    {
    }

    /// <summary>
    /// A block of bytes laid out by [HDQStructuredData] on its properties.
    /// </summary>
    public interface IToolData
    {
    }
}
