/*
 * Maps "LogDefinitions" rows that pair a ToolErrorType with a StatusType of Error, Warning or Ok,
 * plus a highlight border width and height and a border margin kept as text.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities
{
    [Table("LogDefinitions")]
    public class LogDefinition : IBaseEntity
    {
        public LogDefinition() { }

        [Key]
        public int Id { get; set; }
        public ToolErrorType Status { get; set; }
        public StatusType StatusType { get; set; }
        public int ToolHighlightBorderWidth { get; set; }
        public int ToolHighlightBorderHeight { get; set; }
        public string ToolHighlightBorderMargin { get; set; }
    }
}
