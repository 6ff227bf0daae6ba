/*
 * Code-behind for the tool check definition page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class ToolCheckDefinitionPage : Page
    {
        public ToolCheckDefinitionPage()
        {
            InitializeComponent();
        }
    }
}
