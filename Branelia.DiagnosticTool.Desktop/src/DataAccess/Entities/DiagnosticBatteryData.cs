/*
 * Entity for the DiagnosticBatteryDatas table: one battery reading with health, cycle count,
 * identity and a set of optional numeric fields, stamped with a save time when it is created.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities
{
    [Table("DiagnosticBatteryDatas")]
    public class DiagnosticBatteryData : IBaseEntity
    {
        public DiagnosticBatteryData()
        {
            // Set in UTC at construction, so each new instance is stamped even if the caller never
            // sets it; SentDate stays null until assigned.
            SavedDate = DateTime.UtcNow;
        }

        [Key]
        public int Id { get; set; }
        public int StateOfHealth { get; set; }
        public int CycleCount { get; set; }
        public string SerialNumber { get; set; }
        public string Model { get; set; }
        public DateTime? SentDate { get; set; }
        public DateTime SavedDate { get; set; }

        /// <summary>
        /// All nullable, so a row can be stored when any of these values is absent.
        /// </summary>
        public int? HWVersion { get; set; }
        public int? SWVersion { get; set; }
        public int? UnderVoltage { get; set; }
        public int? LoadOvercur { get; set; }
        public int? ChargeOvercur { get; set; }
        public int? ShortCircuit { get; set; }
        public int? OverVoltage { get; set; }
        public int? FETOvertemp { get; set; }
        public int? PackOvertemp { get; set; }
        public int? PackUndertemp { get; set; }
        public int? PreChargeShort { get; set; }
    }
}
