/*
 * Pairs a section name with its pass or fail result.
 */
namespace Branelia.DiagnosticTool.Desktop.DataAccess.Models
{
    public class HipResultForPdf
    {

        public HipResultForPdf()
        {
        }

        public string Section { get; set; }

        public bool Passed { get; set; }
    }
}
