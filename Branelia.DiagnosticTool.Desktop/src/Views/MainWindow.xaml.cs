/*
 * Code-behind for the Telerik main window; it only loads its XAML.
 */
using Telerik.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class MainWindow : TelerikWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
