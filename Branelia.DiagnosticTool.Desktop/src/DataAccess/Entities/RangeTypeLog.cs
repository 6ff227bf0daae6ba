/*
 * Maps "RangeTypeLogs" rows: a running time and count for one RangeType, owned by a
 * DiagnosticToolData through DiagnosticToolDataId and its back-reference navigation.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities {
    [Table("RangeTypeLogs")]
    public class RangeTypeLog : IBaseEntity {
        [Key]
        public int Id { get; set; }

        public RangeType Type { get; set; }
        public long RunningTime { get; set; }
        public long Count { get; set; }
        public int DiagnosticToolDataId { get; set; }
        public DiagnosticToolData DiagnosticToolData { get; set; }
    }
}
