/*
 * Code-behind that forwards text changes and key presses in the article and serial boxes to the
 * ConfigurationViewModel in the page's DataContext. The view model does the validation and the
 * Enter handling.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Branelia.DiagnosticTool.Desktop.ViewModels.Configuration;

namespace Branelia.DiagnosticTool.Desktop.Views
{
    public partial class ConfigurationPage : Page
    {
        public ConfigurationPage()
        {
            InitializeComponent();
        }

        private void ArticleAndSerial_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((ConfigurationViewModel)DataContext).ValidateConfigInput();
        }

        private async void ArticleAndSerial_KeyDown(object sender, KeyEventArgs e)
        {
            await ((ConfigurationViewModel)DataContext).HandleEnter(e);
        }
    }
}
