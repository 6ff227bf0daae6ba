/*
 * The finalise section of a HIP check, whose title is looked up in the application's globalized
 * resources on each read rather than stored.
 */
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.HIP
{
    public class HIPFinaliseSectionObservable : HIPSectionObservable
    {
        public HIPFinaliseSectionObservable()
        {
        }

        public string Title => GlobalizedApplication.Instance.GetResource("ToolCheckFinalizeSectionTitle").ToString();
    }
}
