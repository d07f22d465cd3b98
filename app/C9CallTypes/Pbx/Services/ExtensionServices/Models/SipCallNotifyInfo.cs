/*
 * Extends the SIP call fields with notification details: direction, duration, state, hold and lock
 * flags, and local and remote identities. It also defines small holders for an identity and for
 * replaces information.
 */
using System.Xml.Serialization;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;

namespace C9CallTypes.Pbx.Services.ExtensionServices.Models
{
    public class SipCallNotifyInfo : SipCallInfo, ISipCallNotifyInfo
    {
        /// <summary>
        /// Both identities start as empty CallIdentity objects, so their fields can be set without
        /// null checks; ReplacesInfo stays null until it is assigned.
        /// </summary>
        public SipCallNotifyInfo()
        {
            LocalIdentity = new CallIdentity();
            RemoteIdentity = new CallIdentity();
        }

        public string Id { get; set; }
        public string Direction { get; set; }
        public string Duration { get; set; }
        public string ConferenceDisplay { get; set; }
        public string State { get; set; }
        public string Lock { get; set; }
        public bool IsHeld { get; set; }
        public bool RemoteLocked { get; set; }
        public ICallIdentity LocalIdentity { get; set; }
        public ICallIdentity RemoteIdentity { get; set; }
        public ICallReplacesInfo ReplacesInfo { get; set; }
    }

    public class CallIdentity : ICallIdentity
    {
        public string DisplayText { get; set; }
        public string Number { get; set; }
    }

    public class CallReplacesInfo : ICallReplacesInfo
    {
        public string CallId { get; set; }
        public string LocalTag { get; set; }
        public string RemoteTag { get; set; }
    }
}
