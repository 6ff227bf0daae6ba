/*
 * Entity for the ToolChecks table: one tool check with its identity fields, validation date and
 * status, plus a list of snapshot records. The record gets a UTC save time on creation.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities
{
    [Table("ToolChecks")]
    public class ToolCheckEntry : IBaseEntity
    {
        public ToolCheckEntry()
        {
            // Only SavedDate is initialised; SentDate stays null until assigned.
            SavedDate = DateTime.UtcNow;
        }

        [Key]
        public int Id { get; set; }
        public DateTime? SentDate { get; set; }
        public DateTime SavedDate { get; set; }
        public string Version { get; set; }
        public string Model { get; set; }
        public string ArticleType { get; set; }
        public string ArticleNumber { get; set; }
        public string SerialNumber { get; set; }
        public bool HasPressureSensor { get; set; }
        public DateTime ValidateDate { get; set; }
        public ToolCheckStatus Status { get; set; }
        /// <summary>
        /// Not created by the constructor, so this is null until a list is assigned or loaded.
        /// </summary>
        public List<ToolCheckSnapShotData> SnapShots { get; set; }
    }
}
