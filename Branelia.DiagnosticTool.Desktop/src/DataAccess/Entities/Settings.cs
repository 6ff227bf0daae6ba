/*
 * Maps "Settings" rows that Users reference by SettingsId, holding a language string and a
 * UnitType, which defaults to Metric.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities {
    [Table("Settings")]
    public class Settings : IBaseEntity {
        [Key]
        public int Id { get; set; }
        public string Language { get; set; }
        public UnitType UnitType { get; set; }
    }
}
