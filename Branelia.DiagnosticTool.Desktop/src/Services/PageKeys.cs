using Branelia.DiagnosticTool.Desktop.Views;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    /// <summary>
    /// Navigation keys of the tool check's steps.
    /// </summary>
    public static class PageKeys
    {
        public static readonly string ToolCheckDefinitionPage = PageSourceProvider.GetName<Views.ToolCheckDefinitionPage>();
        public static readonly string ToolCheckPressureAlignmentPage = PageSourceProvider.GetName<ToolCheckMainPage>();
    }

    /// <summary>
    /// Navigation keys of the HIP inspection's steps.
    /// </summary>
    public static class Routes
    {
        public static readonly string TestProcedureExecutor = PageSourceProvider.GetName<HIPMainPage>();
    }
}
