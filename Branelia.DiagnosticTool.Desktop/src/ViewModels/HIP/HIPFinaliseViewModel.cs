/*
 * View model for the HIP finalise step; it holds no state and no commands.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.HIP
{
    public class HIPFinaliseViewModel : ViewModelBase
    {
        public HIPFinaliseViewModel()
        {
        }
    }
}
