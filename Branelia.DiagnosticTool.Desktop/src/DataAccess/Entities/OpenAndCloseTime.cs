/*
 * Entity for the OpenAndCloseTimes table: one record per open and close of a unit, with its
 * article, revision and serial numbers. Each of the two events has a time, an Xml time and an oil
 * temperature. The record gets a UTC save time on creation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities
{
    [Table("OpenAndCloseTimes")]
    public class OpenAndCloseTime : IBaseEntity
    {
        public OpenAndCloseTime()
        {
            // Stamped in UTC at construction; SentDate stays null until assigned.
            SavedDate = DateTime.UtcNow;
        }

        [Key]
        public int Id { get; set; }

        public string ArticleNumber { get; set; }

        public string RevisionNumber { get; set; }

        public string SerialNumber { get; set; }

        public bool HasPressureSensor { get; set; }

        public long OpenTime { get; set; }

        public long OpenTimeXml { get; set; }

        public double OpenOilTemperature { get; set; }

        public long CloseTime { get; set; }

        public long CloseTimeXml { get; set; }

        public double CloseOilTemperature { get; set; }

        public DateTime? SentDate { get; set; }

        public DateTime SavedDate { get; set; }
    }
}
