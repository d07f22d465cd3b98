/*
 * Describes one channel instance: its circuit type, label, ids, firm, timestamps and whether it
 * uses SFU.
 */
using System;

namespace MineTra.Contracts.Gateway.Models
{
    public class VcInst
    {
        public string CircuitType { get; set; }
        public string ButtonLabel { get; set; }
        public int VcId { get; set; }
        public int VcInstId { get; set; }
        public string C9RefNum { get; set; }
        public int FirmId { get; set; }
        /// <summary>
        /// CreatedOn and LastUpdatedOn are not nullable, so a missing value reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        public DateTime LastUpdatedOn { get; set; }
        public string FirmName { get; set; }
        public string Description { get; set; }
        public bool Sfu { get; set; }
        public string CreatedBy { get; set; }
    }
}
