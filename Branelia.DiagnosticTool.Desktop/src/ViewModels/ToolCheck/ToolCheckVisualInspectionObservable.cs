/*
 * The visual inspection step of a tool check, adding no members to ToolCheckInspectionObservable.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.HDQ.ToolModels;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck
{
    public class ToolCheckVisualInspectionObservable : ToolCheckInspectionObservable
    {
        
    }
}
