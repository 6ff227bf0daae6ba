/*
 * Carries a configuration's model, type, article and revision numbers, serial, checksum, dongle
 * status, slave flag and linked device as plain settable properties.
 */
using GalaSoft.MvvmLight;
using Branelia.DiagnosticTool.Bluetooth.Enums;
using System;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.Configuration
{
    public class ConfigurationObservable : ObservableObject
    {
        public ConfigurationObservable()
        {
        }

        public string Model { get; set; }
        public string Type { get; set; }
        public string ArticleNumber { get; set; }
        public string RevisionNumber { get; set; }
        public string Serial { get; set; }
        public DongleOperationalStatus Status { get; set; }
        public string Checksum { get; set; }
        public bool IsSlave { get; set; }
        public DeviceObservable Device { get; set; }

        /// <summary>
        /// The display text joins Model and Type with a space, e.g. Model "A" and Type "B" give "A
        /// B".
        /// </summary>
        public override string ToString() => $"{Model} {Type}";

    }
}
