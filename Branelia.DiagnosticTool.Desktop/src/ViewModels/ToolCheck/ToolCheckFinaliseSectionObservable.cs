/*
 * Section heading for the tool check's confirmation step, with its title read from localized
 * resources.
 */
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck
{
    public class ToolCheckFinaliseSectionObservable : ToolCheckSectionObservable
    {
        public ToolCheckFinaliseSectionObservable()
        {
        }

        /// <summary>
        /// Looked up again on every read, so it follows the current language.
        /// </summary>
        public string Title => GlobalizedApplication.Instance.GetResource("Pages.ToolCheck.Section.Confirm.Title").ToString();
    }
}
