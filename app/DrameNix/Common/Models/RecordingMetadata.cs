/*
 * Mutable record for one recording: a long id, the file, several abbreviated event and type string
 * fields, a string Ts alongside a long TsNow, notes and an ArType string.
 */
namespace DrameNix.Common.Models
{
    public class RecordingMetadata
    {
        // Defaults
        public RecordingMetadata()
        {
        }

        // Setters
        public long Id { get; set; }
        public string File { get; set; }
        public string Cr { get; set; }
        public string CrEvent { get; set; }
        public string CrType { get; set; }
        public string UcId { get; set; }
        public string Ts { get; set; }
        public long TsNow { get; set; }
        public string Notes { get; set; }
        public string ArType { get; set; }
    }
}
