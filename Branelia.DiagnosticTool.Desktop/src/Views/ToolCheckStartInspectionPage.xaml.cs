/*
 * Code-behind for the tool check start inspection page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class ToolCheckStartInspectionPage : Page
    {
        public ToolCheckStartInspectionPage()
        {
            InitializeComponent();
        }
    }
}
