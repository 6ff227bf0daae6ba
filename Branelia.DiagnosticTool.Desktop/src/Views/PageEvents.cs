/*
 * Attached properties that bind a view model command to a page's Loaded or Unloaded event, so XAML
 * can start and stop view model work without code-behind.
 */
using System.Windows;
using System.Windows.Input;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    /// <summary>
    /// Runs a page's view model command when the page is loaded or unloaded.
    /// </summary>
    public static class PageEvents
    {
        public static readonly DependencyProperty LoadedProperty =
            DependencyProperty.RegisterAttached("Loaded", typeof(ICommand), typeof(PageEvents), new PropertyMetadata(null, OnLoadedChanged));

        public static readonly DependencyProperty UnloadedProperty =
            DependencyProperty.RegisterAttached("Unloaded", typeof(ICommand), typeof(PageEvents), new PropertyMetadata(null, OnUnloadedChanged));

        public static ICommand GetLoaded(DependencyObject element) => (ICommand)element.GetValue(LoadedProperty);

        public static void SetLoaded(DependencyObject element, ICommand value) => element.SetValue(LoadedProperty, value);

        public static ICommand GetUnloaded(DependencyObject element) => (ICommand)element.GetValue(UnloadedProperty);

        public static void SetUnloaded(DependencyObject element, ICommand value) => element.SetValue(UnloadedProperty, value);

        /// <summary>
        /// The event handler is attached only when the property is first set, while the old value
        /// is null. It reads the current command at each event, so replacing the command needs no
        /// second handler. The command runs with a null parameter and without a CanExecute check.
        /// </summary>
        private static void OnLoadedChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (element is FrameworkElement page && e.OldValue == null)
            {
                page.Loaded += (s, args) => GetLoaded(page)?.Execute(null);
            }
        }

        private static void OnUnloadedChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (element is FrameworkElement page && e.OldValue == null)
            {
                page.Unloaded += (s, args) => GetUnloaded(page)?.Execute(null);
            }
        }
    }
}
