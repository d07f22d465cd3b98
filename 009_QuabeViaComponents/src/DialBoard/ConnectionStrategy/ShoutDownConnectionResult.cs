/*
 * Holds the shout-down connection to bring up, the lists inherited from the base, and a fixed
 * release reason, and formats them for logging.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class ShoutDownConnectionResult : ConnectionResultBase, IConnectionResult<ShoutDownConnection>
    {
        public ShoutDownConnection ToConnect { get; set; }

        /// <summary>
        /// Assignments are ignored, so this always returns ShoutDownRelease.
        /// </summary>
        public override ReleaseReason ReleaseReason
        {
            get { return ReleaseReason.ShoutDownRelease; }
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
