/*
 * A visual inspection kind that adds nothing beyond its base inspection.
 */
namespace Branelia.DiagnosticTool.Desktop.ViewModels.HIP
{
    public class HIPVisualInspectionObservable : HIPInspectionObservable
    {
        public HIPVisualInspectionObservable() : base()
        {
        }
    }
}
