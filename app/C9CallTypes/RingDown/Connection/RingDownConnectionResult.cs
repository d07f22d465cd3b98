/*
 * Holds what the ring-down strategy decided: at most one new connection to make, plus the
 * recording flag copied from the request. Lists to release or hold come from the base.
 */
using C9CallTypes.RingDown.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.RingDown.Connection
{

    public class RingDownConnectionResult : ConnectionResultBase, IConnectionResult<IRingDownConnection>
    {
        public IRingDownConnection ToConnect { get; set; }
        public bool RecordingOnDemand { get; set; }

        /// <summary>
        /// Always reports ReplacePin. Assignments are silently discarded.
        /// </summary>
        public override ReleaseReason ReleaseReason { get => ReleaseReason.ReplacePin; set { } }

        public override string GenerateLog(string identifier)
        {
            var logDetails = base.GenerateLog(identifier) ?? "";

            return logDetails;
        }

        protected override string LogToConnect(string identifier)
        {
            // Logs the connection's own GenerateLog output on a new line, or "Empty" when there is
            // nothing to connect.
            return ToConnect != null
                ? $"ToConnect: " + $"\n - {ToConnect.GenerateLog(identifier)}"
                : $"ToConnect: Empty";
        }

    }
}
