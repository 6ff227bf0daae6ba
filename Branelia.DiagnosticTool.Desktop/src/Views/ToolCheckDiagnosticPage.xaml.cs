/*
 * Code-behind for the tool check diagnostic page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class ToolCheckDiagnosticPage : Page
    {
        public ToolCheckDiagnosticPage()
        {
            InitializeComponent();
        }
    }
}
