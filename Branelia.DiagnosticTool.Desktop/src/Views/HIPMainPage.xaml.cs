/*
 * Code-behind for the HIP main page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class HIPMainPage : Page
    {
        public HIPMainPage()
        {
            InitializeComponent();
        }
    }
}
