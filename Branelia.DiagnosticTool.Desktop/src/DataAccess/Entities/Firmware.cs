/*
 * Maps one row of the "Firmware" table: an article number paired with hardware and software
 * version strings and a hash, keyed by Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities {
    [Table("Firmware")]
    public class Firmware : IBaseEntity {
        [Key]
        public int Id { get; set; }
        public string ArticleNumber { get; set; }
        public string HWVersion { get; set; }
        public string SWVersion { get; set; }
        public string Hash { get; set; }
    }
}
