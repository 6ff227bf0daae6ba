/*
 * Shared contract for entity classes: an integer Id marked as key.
 */
using System.ComponentModel.DataAnnotations;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities {
    public interface IBaseEntity {
        [Key]
        int Id { get; set; }
    }
}
