/*
 * Code-behind for the HIP definition selection page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class HIPDefinitionSelectionPage : Page
    {
        public HIPDefinitionSelectionPage()
        {
            InitializeComponent();
        }
    }
}
