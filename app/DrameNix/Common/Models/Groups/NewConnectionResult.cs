/*
 * Result of creating a new connection: the circuit id, a reference number and an approval status
 * string, plus a Party for the near end and the far end. Each Party holds a group name and id, a
 * circuit instance id, and far-end and near-end firm names.
 */
namespace DrameNix.Common.Models.Groups
{
    public class NewConnectionResult
    {
        // Defaults
        public NewConnectionResult()
        {
        }

        // Getters/Setters
        public int VcId { get; set; }
        public string C9RefNum { get; set; }
        public string ApprovalStatus { get; set; }
        public Party NearEnd { get; set; }
        public Party FarEnd { get; set; }
    }

    public class Party
    {
        // Defaults
        public Party()
        {
        }

        //Getters/Setters
        public string GroupName { get; set; }
        public int VcInstId { get; set; }
        public int GroupId { get; set; }
        public string FeFirmName { get; set; }
        public string NeFirmName { get; set; }
    }
}
