/*
 * SIP call notification details that extend SipCallInfo with direction, duration, state, lock and
 * hold flags, local and remote identities, and the call that a replacement targets.
 */
namespace DrameNix.Common.Pbx.Models
{
    public class SipCallNotifyInfo : SipCallInfo
    {
        /// <summary>
        /// Both identities start as empty objects, so their fields can be read without a null
        /// check; ReplacesInfo is not created and stays null until it is assigned.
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

        public CallIdentity LocalIdentity { get; set; }

        public CallIdentity RemoteIdentity { get; set; }

        public CallReplacesInfo ReplacesInfo { get; set; }
    }

    public class CallIdentity
    {
        public string DisplayText { get; set; }

        public string Number { get; set; }
    }

    public class CallReplacesInfo
    {
        public string CallId { get; set; }

        public string LocalTag { get; set; }

        public string RemoteTag { get; set; }
    }
}
