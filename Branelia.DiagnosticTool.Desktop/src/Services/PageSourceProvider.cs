/*
 * Builds XAML resource names from type names; for example, GetViewPath for a type named Home gives
 * View/HomePage.xaml.
 */
namespace Branelia.DiagnosticTool.Desktop.Services
{
    public class PageSourceProvider
    {
        public PageSourceProvider()
        {
        }

        public static string GetName<T>() => $"{typeof(T).Name}.xaml";

        public static string GetViewPath<T>()
        {
            var viewModel = typeof(T).Name;
            return $"View/{viewModel}Page.xaml";
        }
    }
}
