/*
 * Base for clickable inspection sections: each exposes a title, a reference and active and
 * selectable flags that notify bindings, and its CommandSection broadcasts the section itself
 * through the messenger so listeners can react to the click.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.HIP
{
    public abstract class HIPSectionObservable : ViewModelBase
    {
        protected HIPSectionObservable()
        {
            CommandSection = new RelayCommand(() =>
            {
                SendSectionClickedMessage();
            });
        }

        #region Fields
        private bool isActive;
        private bool isSelectable;

        #endregion

        #region Properties



        public virtual bool IsActive { get => isActive; set { isActive = value; RaisePropertyChanged(nameof(IsActive)); } }
        public virtual bool IsSelectable { get => isSelectable; set { isSelectable = value; RaisePropertyChanged(nameof(IsSelectable)); } }

        public string Title { get; set; }

        public string Reference { get; set; }

        public RelayCommand CommandSection { get; set; }

        #endregion

        /// <summary>
        /// Send a message with the section clicked
        /// </summary>
        private void SendSectionClickedMessage()
        {
            // The message type is inferred as HIPSectionObservable, so recipients registered for
            // that type receive clicks from every derived section.
            MessengerInstance.Send(this);
        }
    }
}
