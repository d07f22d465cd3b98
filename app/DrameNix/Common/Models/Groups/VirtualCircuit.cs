/*
 * Mutable description of one virtual circuit: its type and button label, circuit and instance ids,
 * reference number, owning firm and group, description, approval status and an Sfu flag.
 */
namespace DrameNix.Common.Models.Groups
{
    public class VirtualCircuit
    {
        // Defaults
        public VirtualCircuit()
        {
        }

        // Setters
        public string CircuitType { get; set; }
        public string ButtonLabel { get; set; }
        public int VcId { get; set; }
        public int VcInstId { get; set; }
        public string C9RefNum { get; set; }
        public int FirmId { get; set; }
        /// <summary>
        /// Creation time is kept as a string, not parsed into a DateTime.
        /// </summary>
        public string CreatedOn { get; set; }
        public string FirmName { get; set; }
        public int GroupId { get; set; }
        public string Description { get; set; }
        public bool Sfu { get; set; }
        public string ApprovalStatus { get; set; }
    }
}
