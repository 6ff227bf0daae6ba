/*
 * Code-behind for the HIP inspections page; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class HIPInspectionsPage : Page
    {
        public HIPInspectionsPage()
        {
            InitializeComponent();
        }
    }
}
