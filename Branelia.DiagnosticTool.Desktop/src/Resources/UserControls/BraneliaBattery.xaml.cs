/*
 * Code-behind for a WPF user control whose constructor does nothing except load its XAML markup.
 */
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Resources.UserControls
{
    /// <summary>
    /// Interaction logic for BraneliaBattery.xaml
    /// </summary>
    public partial class BraneliaBattery : UserControl
    {
        public BraneliaBattery()
        {
            // Builds the control's content from the XAML; elements named there are unset before
            // this call.
            InitializeComponent();
        }
    }
}
