/*
 * Maps "Logs" rows whose timestamp, level, exception, rendered message and properties are all kept
 * as strings, with a nullable SentDate that stays null until set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities
{
    [Table("Logs")]
    public class LogEntry : IBaseEntity
    {
        public LogEntry()
        {
        }

        [Key]
        public int Id { get; set; }
        public string Timestamp { get; set; }
        public string Level { get; set; }
        public string Exception { get; set; }
        public string RenderedMessage { get; set; }
        public string Properties { get; set; }
        public DateTime? SentDate { get; set; }
    }
}
