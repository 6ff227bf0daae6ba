/*
 * Extends the stored DiagnosticToolLog with display-only data: status kind, description, solution,
 * highlight border layout, and values derived from the base record. Its status image is resolved
 * from application resources.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel.DataAnnotations.Schema;
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Models
{
    /// <summary>
    /// NotMapped keeps this subclass out of the Entity Framework model, so its extra properties are
    /// never persisted.
    /// </summary>
    [NotMapped]
    public class ToolLog : DiagnosticToolLog
    {
        public ToolLog()
        {
        }

        public StatusType StatusType { get; set; }

        public string Description { get; set; }

        public string Solution { get; set; }

        #region FolioVision

        public int ToolHighlightBorderWidth { get; set; }
        public int ToolHighlightBorderHeight { get; set; }
        public Thickness ToolHighlightBorderMargin { get; set; }

        #endregion

        /// <summary>
        /// Computed on each read as the product of the two base properties; for example, 50 and 2
        /// give 100.
        /// </summary>
        public long OutputPower => VoltageBattery_kV * MotorCurrent_kA;

        /// <summary>
        /// Exposes the base Status enum as its underlying integer.
        /// </summary>
        public int StatusNumber => (int)Status;

        /// <summary>
        /// Returns null for any StatusType other than Ok, Error or Warning. The as cast also gives
        /// null if the resource is missing or is not a DrawingImage.
        /// </summary>
        public DrawingImage StatusImage
        {
            get => StatusType switch
            {
                StatusType.Ok => GlobalizedApplication.Instance.GetResource(ImageSource.OkSource) as DrawingImage,
                StatusType.Error => GlobalizedApplication.Instance.GetResource(ImageSource.FailSource) as DrawingImage,
                StatusType.Warning => GlobalizedApplication.Instance.GetResource(ImageSource.WarningSource) as DrawingImage,
                _ => null,
            };
        }
    }
}
