/*
 * Code-behind for the HIP finalise page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class HIPFinalisePage : Page
    {
        public HIPFinalisePage()
        {
            InitializeComponent();
        }
    }
}
