/*
 * Base type for the sections of a tool check. It holds a title, a reference, and active and
 * selectable flags that raise change notifications. Its CommandSection broadcasts the section
 * itself through the messenger when invoked. The constructor is protected, so only derived section
 * types are created.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck
{
    public class ToolCheckSectionObservable : ViewModelBase
    {
        private bool isActive;
        private bool isSelectable;

        protected ToolCheckSectionObservable()
        {
            CommandSection = new RelayCommand(() => { SendSectionClickedMessage(); });
        }

        public virtual bool IsActive
        {
            get => isActive;
            set
            {
                isActive = value;
                RaisePropertyChanged(nameof(IsActive));
            }
        }

        public virtual bool IsSelectable
        {
            get => isSelectable;
            set
            {
                isSelectable = value;
                RaisePropertyChanged(nameof(IsSelectable));
            }
        }

        public string Title { get; set; }
        public string Reference { get; set; }

        public RelayCommand CommandSection { get; set; }

        private void SendSectionClickedMessage()
        {
            // The section instance itself is the message, sent with its static type
            // ToolCheckSectionObservable.
            MessengerInstance.Send(this);
        }
    }
}
