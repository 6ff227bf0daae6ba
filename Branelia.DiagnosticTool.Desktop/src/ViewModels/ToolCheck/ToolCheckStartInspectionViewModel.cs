/*
 * Backs the page that starts a tool inspection. Two commands hand fixed web addresses to
 * Process.Start, one for the maintenance file repository and one for the fleet management login.
 * The third command moves on to the tool check definition page.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Desktop.Services;
using System.Diagnostics;
using System.Windows.Input;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck
{
    public class ToolCheckStartInspectionViewModel : ViewModelBase
    {
        private readonly IFrameNavigationService frameNavigationService;

        public ToolCheckStartInspectionViewModel(IFrameNavigationService frameNavigationService)
        {
            this.frameNavigationService = frameNavigationService;

            NavigateToMaintenanceUrl = new RelayCommand(() =>
            {
                Process.Start(new ProcessStartInfo("https://parkerorange.com/service-tooling/rescue-tools/file-repository/"));
            });

            NavigateToFleetManagementUrl = new RelayCommand(() =>
            {
                Process process = Process.Start(new ProcessStartInfo("https://www.cutsales.net/FleetManagement2/#/auth/login"));
            });

            StartToolCheckCommand = new RelayCommand(NavigateToToolCheckDefinitionPage);
        }

        /// <summary>
        /// Passes on the parameter this page was opened with, unchanged, so whatever the previous
        /// page supplied reaches the definition page.
        /// </summary>
        private void NavigateToToolCheckDefinitionPage() => frameNavigationService.NavigateTo(PageKeys.ToolCheckDefinitionPage, frameNavigationService.Parameter);

        public ICommand StartToolCheckCommand { get; set; }
        public ICommand NavigateToMaintenanceUrl { get; set; }
        public ICommand NavigateToFleetManagementUrl { get; set; }
    }
}
