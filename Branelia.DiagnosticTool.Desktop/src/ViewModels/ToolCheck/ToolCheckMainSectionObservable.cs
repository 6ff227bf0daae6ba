/*
 * A tool-check section that holds a list of inspections and derives two things from it: an
 * underline brush and whether all inspections may be passed together. Changes to selection,
 * activity or the underline flag refresh UnderlineColor, and replacing the list numbers each
 * inspection's RowIndex.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck
{
    public class ToolCheckMainSectionObservable : ToolCheckSectionObservable
    {
        bool showUnderline;
        ObservableCollection<ToolCheckInspectionObservable> inspections = new ObservableCollection<ToolCheckInspectionObservable>();

        public ToolCheckMainSectionObservable()
        {
        }
        public override bool IsSelectable
        {
            get
            {
                return base.IsSelectable;
            }
            set
            {
                base.IsSelectable = value;
                // UnderlineColor is a derived property, so changes to base state re-raise it.
                RaisePropertyChanged("UnderlineColor");
            }
        }
        public override bool IsActive
        {
            get
            {
                return base.IsActive;
            }
            set
            {
                base.IsActive = value;
                RaisePropertyChanged("UnderlineColor");
            }
        }

        public bool ShowUnderlineColor
        {
            get
            {
                return showUnderline;
            }
            set
            {
                showUnderline = value;
                RaisePropertyChanged(nameof(ShowUnderlineColor));
                RaisePropertyChanged("UnderlineColor");
            }
        }

        public bool CanPassAllInspectionsAtOnce
        {
            get
            {
                // False as soon as any inspection is a scripted diagnostic, since each of those
                // reports its own result through its script.
                return !Inspections.Any(m => m is ToolCheckDiagnosticInspectionObservable);
            }
        }

        public Brush UnderlineColor
        {
            get
            {
                // With the underline off the brush is transparent. Otherwise a single inspection
                // with Passed == false makes it red, and null or passed results leave it white.
                if (!ShowUnderlineColor)
                {
                    return Brushes.Transparent;
                }

                if (Inspections.Any(m => m.Passed == false))
                {
                    return Brushes.Red;
                }

                return Brushes.White;
            }
        }

        public ObservableCollection<ToolCheckInspectionObservable> Inspections
        {
            get => inspections;
            set
            {
                inspections = value;
                // Numbers rows by their position, e.g. three inspections get 0, 1 and 2. IndexOf
                // returns the first match, so the same instance added twice gets the same index.
                inspections.ToList().ForEach(m => m.RowIndex = inspections.IndexOf(m));
                RaisePropertyChanged("Inspections");
            }
        }
    }
}
