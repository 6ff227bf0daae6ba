/*
 * Maps each page key to a relative URI and keeps a history list of visited keys. On navigation it
 * sets the source of the main window's frame named MainFrame, which it finds by walking the visual
 * tree. A page must be registered with AddKnownPage before NavigateTo accepts its key.
 * CurrentPageKey and Parameter hold the values of the latest navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    /// <summary>
    /// Navigates the main window's frame between the known pages; the key of a page is
    /// PageSourceProvider.GetName of its type, the page's file beside the main window.
    /// </summary>
    public class FrameNavigationService : IFrameNavigationService
    {
        private const string FrameName = "MainFrame";
        private readonly Dictionary<string, Uri> pagesByKey = new Dictionary<string, Uri>();
        private readonly List<string> history = new List<string>();

        public FrameNavigationService()
        {
        }

        public string CurrentPageKey { get; private set; }

        public object Parameter { get; private set; }

        public void AddKnownPage<T>() where T : Page
        {
            var key = PageSourceProvider.GetName<T>();
            pagesByKey[key] = new Uri(key, UriKind.Relative);
        }

        public void GoBack()
        {
            // This needs at least two entries. The current page is dropped, then the previous page
            // is removed too, because NavigateTo adds it back. For example, history [A, B, C]
            // becomes [A], then [A, B] with B shown.
            if (history.Count > 1)
            {
                history.RemoveAt(history.Count - 1);
                var previous = history.Last();
                history.RemoveAt(history.Count - 1);
                NavigateTo(previous);
            }
        }

        public void NavigateTo(string pageKey)
        {
            NavigateTo(pageKey, null);
        }

        public void NavigateTo(string pageKey, object parameter)
        {
            if (!pagesByKey.TryGetValue(pageKey, out var page))
            {
                throw new ArgumentException($"No such page: {pageKey}.", nameof(pageKey));
            }

            Parameter = parameter;
            CurrentPageKey = pageKey;
            history.Add(pageKey);
            // Invoke runs the frame change on the UI thread and waits for it, so callers on
            // background threads can navigate.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (FindFrame(Application.Current.MainWindow) is Frame frame)
                {
                    frame.Source = page;
                }
            });
        }

        private static Frame FindFrame(DependencyObject parent)
        {
            if (parent == null)
            {
                return null;
            }
            // The search is depth-first and the first frame with that name wins; the window itself
            // is checked first.
            if (parent is Frame frame && frame.Name == FrameName)
            {
                return frame;
            }
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var found = FindFrame(VisualTreeHelper.GetChild(parent, i));
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
