/*
 * Abstract base for one row of a HIP inspection list. It carries display text, remarks, a row
 * index and a nullable Passed result, where null means not yet answered. Every assignment to
 * Passed, including one from CommandFail or from a subclass, raises a change notification and
 * broadcasts a QuestionAnsweredMessage carrying this instance, even when the value is unchanged.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Desktop.Messages;
using Branelia.DiagnosticTool.Desktop.Messages.HIP;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.HIP
{
    public abstract class HIPInspectionObservable : ViewModelBase
    {
        protected HIPInspectionObservable()
        {
            CommandFail = new RelayCommand(() =>
            {
                Passed = false;
            });
        }

        #region Properties

        public string Reference { get; set; }
        public string ExtraInformation { get; set; }

        public string Title { get; set; }

        public string Question { get; set; }

        /// <summary>
        /// Null until an outcome is set; the setter broadcasts on every write.
        /// </summary>
        private bool? passed;

        public bool? Passed
        {
            get => passed;
            set
            {
                passed = value;
                RaisePropertyChanged(nameof(Passed));

                MessengerInstance.Send(new QuestionAnsweredMessage(this));
            }
        }

        public string Remarks { get; set; }

        private int rowIndex;

        public int RowIndex
        {
            get => rowIndex;
            set
            {
                rowIndex = value;
                RaisePropertyChanged(nameof(RowIndex));
            }
        }

        /// <summary>
        /// Sets Passed to false only; unlike the diagnostic subclass's Abort, it sends no finished
        /// message.
        /// </summary>
        public RelayCommand CommandFail { get; set; }

        #endregion
    }
}
