/*
 * Holds one article type of a HIP definition: its name, open and close times and the article
 * numbers it covers, with setters that raise no change notifications.
 */
using GalaSoft.MvvmLight;
using Branelia.DiagnosticTool.HIP.HIPModels;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.HIP
{
    public class HIPArticleTypeObservable : ObservableObject
    {
        public HIPArticleTypeObservable()
        {
        }

        public string Name { get; set; }

        public int OpenTime { get; set; }

        public int CloseTime { get; set; }

        public string[] ArticleNumbers { get; set; }
    }
}
