/*
 * Code-behind for the HIP diagnostic page; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class HIPDiagnosticPage : Page
    {
        public HIPDiagnosticPage()
        {
            InitializeComponent();
        }
    }
}
