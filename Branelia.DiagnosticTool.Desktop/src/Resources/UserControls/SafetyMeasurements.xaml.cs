/*
 * WPF user control code-behind whose click handler hides the whole control by collapsing it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Resources.UserControls
{
    /// <summary>
    /// Interaction logic for SafetyMeasurements.xaml
    /// </summary>
    public partial class SafetyMeasurements : UserControl
    {
        public SafetyMeasurements()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Collapsed, unlike Hidden, also gives up the control's layout space.
            Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
