using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;

namespace C9CallTypes.Pbx.Services.ExtensionServices.Models
{
    /// <summary>
    /// Call info object carrying the remote party details.
    /// </summary>
    public class SipCallUpdateInfo : SipCallInfo, ISipCallUpdateInfo
    {
        /// <summary>
        /// Remote party details added on top of the base call info.
        /// </summary>
        public string RemotePartyId { get; set; }
        public string RemotePartyNumber { get; set; }
        public string RemotePartyIcon { get; set; }
    }
}
