/*
 * Common base for tool-check inspection rows: descriptive texts, a three-state pass result, the
 * row position and a fail command.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Api.Interface;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck
{
    public abstract class ToolCheckInspectionObservable : ViewModelBase
    {
        /// <summary>
        /// null means no result yet, true means passed and false means failed.
        /// </summary>
        private bool? passed;
        private int rowIndex;

        protected ToolCheckInspectionObservable()
        {
            // Fail only sets Passed to false; subclasses add their own ways to set a result.
            CommandFail = new RelayCommand(() => Passed = false);
        }

        public string Title { get; set; }
        public string Question { get; set; }
        public string Reference { get; set; }
        public string ExtraInformation { get; set; }

        public bool? Passed
        {
            get => passed;
            set
            {
                passed = value;
                RaisePropertyChanged("Passed");
            }
        }

        public string Remarks { get; set; }

        public int RowIndex
        {
            get { return rowIndex; }
            set
            {
                rowIndex = value;
                // Raised so views that place rows by RowIndex update when the Inspections setter
                // renumbers them.
                RaisePropertyChanged("RowIndex");
            }
        }

        public RelayCommand CommandFail { get; set; }
    }
}
