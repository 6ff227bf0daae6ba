/*
 * Maps one row of the "HIPs" table: version, model, article type, article and serial numbers,
 * validate and expiration dates and a raw Json string, tied to a User through UserId and the User
 * navigation. SavedDate holds the UTC creation time unless replaced, and SentDate stays null until
 * set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities {
    [Table("HIPs")]
    public class HIPEntry : IBaseEntity {
        [Key]
        public int Id { get; set; }
        public DateTime? SentDate { get; set; }
        public string Version { get; set; }
        public string Model { get; set; }
        public string ArticleType { get; set; }
        public string ArticleNumber { get; set; }      
        public string SerialNumber { get; set; }
        public DateTime SavedDate { get; set; } = DateTime.UtcNow;
        public DateTime ValidateDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public string Json { get; set; }
        public int UserId { get; set; }
        public User User { get; set; }
    }
}
