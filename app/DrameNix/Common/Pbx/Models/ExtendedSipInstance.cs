/*
 * Per-call SIP instance details: call instance id, both dialog tags, and privacy, hold and self
 * flags.
 */
namespace DrameNix.Common.Pbx.Models
{
    public class ExtendedSipInstance
    {
        public string CallInstanceId { get; set; }

        public string RemoteTag { get; set; }

        public string LocalTag { get; set; }

        public bool IsPrivacyOn { get; set; }

        public bool IsHeld { get; set; }
        
        public bool IsSelf { get; set; }
    }
}
