/*
 * Code-behind for the battery page; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class BatteryPage : Page
    {
        public BatteryPage()
        {
            InitializeComponent();
        }
    }
}
