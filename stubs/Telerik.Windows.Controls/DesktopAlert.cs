// Stand-in for Telerik's desktop alert (not served): a small topmost window in a corner of the
// screen showing a header and content; a click runs the alert's command and closes it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Telerik.Windows.Controls
{
    public enum AlertScreenPosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    public class DesktopAlertParameters
    {
        public object Header { get; set; }
        public object Content { get; set; }
        public ICommand Command { get; set; }
        public bool CanAutoClose { get; set; } = true;
        public int ShowDuration { get; set; } = 5000;
    }

    public class RadDesktopAlertManager
    {
        private readonly AlertScreenPosition screenPosition;
        private readonly double alertsDistance;

        public RadDesktopAlertManager(AlertScreenPosition screenPosition, double alertsDistance)
        {
            this.screenPosition = screenPosition;
            this.alertsDistance = alertsDistance;
        }

        /// <summary>
        /// useAnimation is ignored, so alerts show and close without Telerik's animations.
        /// </summary>
        public void ShowAlert(DesktopAlertParameters parameters, bool useAnimation = true)
        {
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = parameters.Header?.ToString(), FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = parameters.Content?.ToString(), TextWrapping = TextWrapping.Wrap });
            var alert = new Window
            {
                Content = panel,
                Width = 320,
                SizeToContent = SizeToContent.Height,
                WindowStyle = WindowStyle.ToolWindow,
                Topmost = true,
                ShowInTaskbar = false
            };
            alert.MouseLeftButtonUp += (s, e) =>
            {
                if (parameters.Command?.CanExecute(null) == true)
                {
                    parameters.Command.Execute(null);
                }
                alert.Close();
            };
            alert.Loaded += (s, e) =>
            {
                var area = SystemParameters.WorkArea;
                var left = screenPosition == AlertScreenPosition.TopLeft || screenPosition == AlertScreenPosition.BottomLeft;
                var top = screenPosition == AlertScreenPosition.TopLeft || screenPosition == AlertScreenPosition.TopRight;
                // alertsDistance serves as the gap to the work area's edge and every alert lands
                // on the same spot, so several alerts overlap; Telerik's manager stacks them with
                // that distance between them.
                alert.Left = left ? area.Left + alertsDistance : area.Right - alert.ActualWidth - alertsDistance;
                alert.Top = top ? area.Top + alertsDistance : area.Bottom - alert.ActualHeight - alertsDistance;
            };
            if (parameters.CanAutoClose)
            {
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(parameters.ShowDuration) };
                timer.Tick += (s, e) => { timer.Stop(); alert.Close(); };
                timer.Start();
            }
            alert.Show();
        }
    }

    /// <summary>The program's main window type.</summary>
    public class TelerikWindow : Window
    {
    }
}
