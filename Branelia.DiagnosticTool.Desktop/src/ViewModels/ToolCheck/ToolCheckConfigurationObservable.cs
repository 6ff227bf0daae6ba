/*
 * Holds one tool-check configuration for binding: identity strings, open and close times,
 * sections, snapshots, logs and the pass result. Only ValidateDate raises PropertyChanged, so
 * later changes to the other properties are not announced to bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.HIP.HDQModels;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck
{
    public class ToolCheckConfigurationObservable : ObservableObject
    {
        public ToolCheckConfigurationObservable()
        {
        }
        
        public string Version { get; set; }
        public string Model { get; set; }
        public string ArticleNumber { get; set; }
        public string SerialNumber { get; set; }
        public string RevisionNumber { get; set; }
        public string ArticleType { get; set; }
        public int OpenTime { get; set; }
        public int CloseTime { get; set; }
        /// <summary>
        /// The empty constructor creates none of these collections, so they stay null until a
        /// caller assigns them.
        /// </summary>
        public ObservableCollection<ToolCheckSectionObservable> ToolCheckSections { get; set; }
        public List<SnapShot> SnapShots { get; set; }
        public List<DiagnosticToolLog> DiagnosticToolLogs { get; set; }
        public bool HasPassed { get; set; }

        private DateTimeOffset validateDate;

        public DateTimeOffset ValidateDate
        {
            get => validateDate;
            set
            {
                validateDate = value;
                RaisePropertyChanged(nameof(ValidateDate));
            }
        }

        public bool HasPressureSensor { get; set; }
    }


}
