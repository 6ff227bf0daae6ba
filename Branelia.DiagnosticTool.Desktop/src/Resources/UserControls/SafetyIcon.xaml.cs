using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Resources.UserControls
{
    /// <summary>
    /// Interaction logic for SafetyIcon.xaml
    /// </summary>
    public partial class SafetyIcon : UserControl
    {
        public SafetyIcon()
        {
            // Loads the XAML-defined paths; without this call the icon renders nothing.
            InitializeComponent();
        }
    }
}
