/*
 * Main inspection section that owns an ordered list of inspections, numbers each one's RowIndex
 * when the list is assigned, and derives from that list both an underline brush and whether all
 * inspections may be passed together. The brush stays transparent until ShowUnderlineColor is
 * switched on, and that switch is what prompts bindings to read the brush again.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.HIP
{
    public class HIPMainSectionObservable : HIPSectionObservable
    {
        public HIPMainSectionObservable()
            : base()
        {
        }

        public override bool IsSelectable
        {
            get => base.IsSelectable; set
            {
                // The base setter already notifies IsSelectable; the extra notification makes
                // bindings read IsActive again as well.
                base.IsSelectable = value;
                RaisePropertyChanged(nameof(IsActive));
            }
        }

        public override bool IsActive
        {
            get => base.IsActive; set
            {
                base.IsActive = value;
                RaisePropertyChanged(nameof(IsActive));
            }
        }

        #region Fields
        private bool showUnderline = false;
        private ObservableCollection<HIPInspectionObservable> inspections = new ObservableCollection<HIPInspectionObservable>();

        #endregion

        /// <summary>
        /// Chceck if all inspections can pass
        /// </summary>
        public bool CanPassAllInspectionsAtOnce => !Inspections.Any(m => m is HIPDiagnosticInspectionObservable);

        /// <summary>
        /// Show underline color self
        /// </summary>
        public bool ShowUnderlineColor
        {
            get => showUnderline; set
            {
                showUnderline = value;
                RaisePropertyChanged(nameof(UnderlineColor));
                RaisePropertyChanged(nameof(IsActive));
            }
        }

        /// <summary>
        /// When any inspection in the section has failed, the underline is red
        /// </summary>
        public Brush UnderlineColor
        {
            get
            {
                if (!ShowUnderlineColor)
                    return Brushes.Transparent;
                // Only an inspection whose Passed equals false turns the line red; with no such
                // inspection, or an empty list, it stays white.
                if (Inspections.Any(m => m.Passed == false))
                {
                    return Brushes.Red;
                }

                return Brushes.White;
            }
        }

        /// <summary>
        /// Inspections conatained in this section
        /// </summary>
        public ObservableCollection<HIPInspectionObservable> Inspections
        {
            get => inspections; set
            {
                inspections = value;
                // The value must not be null. List positions are written into RowIndex, e.g. three
                // items get 0, 1 and 2; items added to the collection later are not renumbered
                // here.
                inspections.ToList().ForEach(m => m.RowIndex = inspections.IndexOf(m));
                RaisePropertyChanged(nameof(Inspections));
            }
        }
    }
}
