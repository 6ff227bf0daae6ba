/*
 * Maps rows of the "GlobalSettings" table: the last logged-in user's id as a plain int, a
 * first-start flag and a database version string.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities {
    [Table("GlobalSettings")]
    public class GlobalSettings : IBaseEntity {
        [Key]
        public int Id { get; set; }
        public int LastLoggedInUserId { get; set; }
        public bool FirstTimeStartUp { get; set; }
        public string DatabaseVersion { get; set; }
    }
}
