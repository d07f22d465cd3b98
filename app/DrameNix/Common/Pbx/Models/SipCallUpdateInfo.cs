/*
 * SipCallInfo extended with the remote party's id, number and icon.
 */
namespace DrameNix.Common.Pbx.Models
{
    public class SipCallUpdateInfo : SipCallInfo
    {
        public string RemotePartyId { get; set; }

        public string RemotePartyNumber { get; set; }

        public string RemotePartyIcon { get; set; }
    }
}
