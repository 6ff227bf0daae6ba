/*
 * Code-behind for the log page; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class LogPage : Page
    {
        public LogPage()
        {
            InitializeComponent();
        }
    }
}
