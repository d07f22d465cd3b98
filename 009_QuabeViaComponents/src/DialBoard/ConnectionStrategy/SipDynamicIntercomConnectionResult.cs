/*
 * Holds the intercom connection to bring up for a dynamic SIP intercom request, with a fixed
 * release reason and log formatting.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class SipDynamicIntercomConnectionResult : ConnectionResultBase, IConnectionResult<IntercomConnection>
    {
        public IntercomConnection ToConnect { get; set; }

        /// <summary>
        /// Assignments are ignored, so this always returns IntercomRelease.
        /// </summary>
        public override ReleaseReason ReleaseReason
        {
            get { return ReleaseReason.IntercomRelease; }
            set { }
        }

        public override string GenerateLog(string identifier)
        {
            // A null from the base becomes an empty string.
            return base.GenerateLog(identifier) ?? "";
        }

        protected override string LogToConnect(string identifier)
        {
            // Logs "ToConnect: Empty" when there is nothing to connect.
            return ToConnect != null ? $"ToConnect: \n - {ToConnect.GenerateLog(identifier)}" : "ToConnect: Empty";
        }
    }
}
