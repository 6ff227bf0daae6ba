/*
 * Code-behind for the tool check main page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class ToolCheckMainPage : Page
    {
        public ToolCheckMainPage()
        {
            InitializeComponent();
        }
    }
}
