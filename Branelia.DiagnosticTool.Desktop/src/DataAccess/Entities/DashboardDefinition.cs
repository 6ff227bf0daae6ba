/*
 * Entity for the DashboardDefinitions table, keyed by Id, holding a gauge type, an angle, a vector
 * stored as text, and the width, height and text margin of a tool highlight border.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities
{
    [Table("DashboardDefinitions")]
    public class DashboardDefinition : IBaseEntity
    {
        public DashboardDefinition()
        {

        }

        [Key]
        public int Id { get; set; }

        public GaugeType GaugeType { get; set; }

        public int Angle { get; set; }

        /// <summary>
        /// Kept as text; the ToVector3D extension reads an "x,y,z" string of this kind.
        /// </summary>
        public string Vector { get; set; }

        #region FolioVision

        public int ToolHighlightBorderWidth { get; set; }

        public int ToolHighlightBorderHeight { get; set; }

        /// <summary>
        /// Kept as text; the ToMargin extension reads one value or four comma-separated values.
        /// </summary>
        public string ToolHighlightBorderMargin { get; set; }

        #endregion
    }
}
