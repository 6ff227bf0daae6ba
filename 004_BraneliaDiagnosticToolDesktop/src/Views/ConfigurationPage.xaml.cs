using System.Windows.Controls;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class ConfigurationPage : Page
    {
        public ConfigurationPage()
        {
            InitializeComponent();
        }
    }
}
