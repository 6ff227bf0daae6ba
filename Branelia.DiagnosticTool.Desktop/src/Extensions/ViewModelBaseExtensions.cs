using GalaSoft.MvvmLight;

namespace Branelia.DiagnosticTool.Desktop.Extensions
{
    public static class ViewModelBaseExtensions
    {
        /// <summary>
        /// Raises PropertyChanged for every public property, so bindings read all values again
        /// (e.g. after the language changed).
        /// </summary>
        public static void NotifyPropertyChangedAll(this ViewModelBase viewModel)
        {
            foreach (var property in viewModel.GetType().GetProperties())
            {
                viewModel.RaisePropertyChanged(property.Name);
            }
        }
    }
}
