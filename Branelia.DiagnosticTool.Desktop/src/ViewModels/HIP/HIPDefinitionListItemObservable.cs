/*
 * A list entry for one HIP definition, carrying its model, version and article types. Only
 * IsConnected raises PropertyChanged, so only the connection mark updates a bound view after
 * creation.
 */
using GalaSoft.MvvmLight;
using System;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.HIP
{
    public class HIPDefinitionListItemObservable : ObservableObject
    {
        private bool isConnected;

        public HIPDefinitionListItemObservable()
        {

        }
        
        public string Model { get; set; }

        public HIPArticleTypeObservable[] ArticleTypes { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Set true when a connected tool's article number is found in this definition's article
        /// types, and false when that tool goes away.
        /// </summary>
        public bool IsConnected
        {
            get => isConnected;
            set
            {
                isConnected = value;
                RaisePropertyChanged(nameof(IsConnected));
            }
        }
    }
}
