/*
 * Result of the intercom request strategy, holding the connection to open. ReleaseReason always
 * reads C9SessionTimeout, and assignments to it are discarded.
 */
using C9CallTypes.Intercom.Contracts.Connection;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Intercom.Connection
{
    public class IntercomConnectionResult : ConnectionResultBase, IConnectionResult<IIntercomConnection>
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
            var baseLog = base.GenerateLog(identifier);
            // A null base log becomes an empty string; any other value is returned unchanged.
            return baseLog == null ? "" : $"{ baseLog}";
        }

        /// <summary>
        /// Logs the connection to open with the same identifier, nested under a heading, or "Empty"
        /// when there is none.
        /// </summary>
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
    }
}
