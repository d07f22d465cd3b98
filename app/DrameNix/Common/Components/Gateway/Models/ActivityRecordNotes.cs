/*
 * Property bag for IActivityRecordNotes in which every value is a string. The names are kept
 * exactly as written, mostly lowercase-first, while FarEndFirmName and FarEndGroupName are
 * Pascal-cased; anything that maps by property name sees those exact spellings.
 */
namespace DrameNix.Common.Components.Gateway.Models
{
    public class ActivityRecordNotes : IActivityRecordNotes
    {
        public string cr { get; set; }
        public string crEvent { get; set; }
        public string ucId { get; set; }
        public string usId { get; set; }
        public string rOpt { get; set; }
        public string ts { get; set; }
        public string tsNow { get; set; }
        public string iFace { get; set; }
        public string ver { get; set; }
        public string connectedNumbers { get; set; }
        public string farEndContactName { get; set; }
        public string myNumber { get; set; }
        public string extLine { get; set; }
        public string file { get; set; }

        public string storedContact { get; set; }
        public string FarEndFirmName { get; set; }
        public string FarEndGroupName { get; set; }
    }
}
