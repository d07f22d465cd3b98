/*
 * Result of the SIP intercom response strategy. Besides the connection to open, it can report a
 * SIP call matched to an existing connection. ReleaseReason always reads C9SessionTimeout, and
 * assignments to it are discarded.
 */
using C9CallTypes.Intercom.Contracts.Connection;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Intercom.Connection
{
    public class SipIntercomConnectionResponseResult : ConnectionResultBase, IConnectionResult<IIntercomConnection>
    {
        public IIntercomConnection ToConnect { get; set; }
        public override ReleaseReason ReleaseReason
        {
            get
            {
                return ReleaseReason.C9SessionTimeout;
            }
            set
            {

            }
        }

        public override string GenerateLog(string identifier)
        {
            string baseLog = base.GenerateLog(identifier);
            // A null base log becomes an empty string; any other value is returned unchanged.
            return baseLog == null ? "" : $"{ baseLog}";
        }

        protected override string LogToConnect(string identifier)
        {
            if (ToConnect != null)
            {
                return "ToConnect: \n - " + ToConnect.GenerateLog(identifier);
            }
            else
            {
                return "ToConnect: Empty";
            }
        }

        /// <summary>
        /// Set only for Static mode, when an existing connection for the source's reference wraps a
        /// SIP intercom call; otherwise it stays null.
        /// </summary>
        public ISipIntercomCallInfo MatchedSipIntercomCallInfo { get; set; }
    }
}
