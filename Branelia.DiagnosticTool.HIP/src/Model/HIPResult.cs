/*
 * Plain data carriers for a HIP diagnostic outcome. HIPResult groups engineer and party details,
 * article and serial numbers, validity dates, a PDF as bytes with its name, the pass flag, and
 * lists of inspections, snapshots and pressure readings. HIPPressureSnapShotDataModel holds one
 * such pressure reading.
 */
using System;
using System.Collections.Generic;

namespace Branelia.DiagnosticTool.HIP.Model
{
    public class HIPPressureSnapShotDataModel
    {
        public string Identifier { get; set; }
        public double Pressure { get; set; }
        public long TimeInMilliseconds { get; set; }
    }

    public class HIPResult
    {
        public string Engineer { get; set; }
        public string EngineerUsername { get; set; }
        public string EngineerRelation { get; set; }
        public string PartyId { get; set; }
        public string CompanyName { get; set; }
        public string Version { get; set; }
        public string Model { get; set; }
        public string ArticleType { get; set; }
        public string ArticleNumber { get; set; }
        public string SerialNumber { get; set; }
        public string RevisionNumber { get; set; }
        /// <summary>
        /// ExpirationAfterMonths, ValidateDate and ExpirationDate are set independently; nothing
        /// here derives one from the others.
        /// </summary>
        public int ExpirationAfterMonths { get; set; }
        public DateTimeOffset ValidateDate { get; set; }
        public DateTimeOffset ExpirationDate { get; set; }
        public byte[] Pdf { get; set; }
        public string PdfName { get; set; }
        public bool Passed { get; set; }
        public bool IsBraneliaPrivate { get; set; }
        public IList<HIPInspectionResult> Inspections { get; set; }
        /// <summary>
        /// None of the lists is initialized, so each stays null until assigned; PressureSnapShots
        /// is a concrete List while the others are interfaces.
        /// </summary>
        public IList<HIPSnapShotDataModel> SnapShots { get; set; }
        public List<HIPPressureSnapShotDataModel> PressureSnapShots { get; set; }
        /// <summary>
        /// Nothing ties this flag to PressureSnapShots being filled.
        /// </summary>
        public bool HasPressureSensor { get; set; }
    }
}
