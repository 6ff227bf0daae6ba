/*
 * Holds one HIP configuration for binding: engineer and company details, the device's identity
 * strings, timing and expiry settings, its sections and its two snapshot lists. Only ValidateDate
 * and ExpirationDate raise change notifications. Every other property is a plain auto-property, so
 * a bound view only sees its value as it was when the binding read it. The diagnostic inspection
 * view model reads OpenTime, CloseTime, ArticleType and HasPressureSensor from the main view
 * model's configuration when it builds its script runner.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Branelia.DiagnosticTool.Essentials.Extensions;
using Branelia.DiagnosticTool.HIP.HDQModels;
using GalaSoft.MvvmLight;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.HIP
{
    public class HIPConfigurationObservable : ObservableObject
    {
        public HIPConfigurationObservable()
        {

        }

        public string Engineer { get; set; }

        public string EngineerUsername { get; set; }

        public string CompanyName { get; set; }

        public string EngineerRelation { get; set; }

        public string PartyId { get; set; }

        public string Version { get; set; }

        public string Model { get; set; }

        public string ArticleNumber { get; set; }

        public string SerialNumber { get; set; }

        public string RevisionNumber { get; set; }

        public string ArticleType { get; set; }

        public int ExpirationAfterMonths { get; set; }

        public int OpenTime { get; set; }

        public int CloseTime { get; set; }

        public string EngineerStartReference { get; set; }

        public ObservableCollection<HIPSectionObservable> Sections { get; set; }

        public List<SnapShot> SnapShots { get; set; }

        public List<PressureSnapShot> PressureSnapShots { get; set; }

        /// <summary>
        /// Backing field for ValidateDate; setting the property, not this field, is what updates
        /// bound views.
        /// </summary>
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

        /// <summary>
        /// Backing field for ExpirationDate; like ValidateDate, the property setter raises a
        /// notification on every assignment, even when the value is unchanged.
        /// </summary>
        private DateTimeOffset expirationDate;
        public DateTimeOffset ExpirationDate
        {
            get => expirationDate;
            set
            {
                expirationDate = value;
                RaisePropertyChanged(nameof(ExpirationDate));
            }
        }

        public bool HasPressureSensor { get; set; }

    }
}
