/*
 * Holds what RingDownConnectionStrategy decided: the connection to bring up, the
 * recording-on-demand flag, and the lists inherited from the base. It also formats that decision
 * for logging.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class RingDownConnectionResult : ConnectionResultBase, IConnectionResult<RingDownConnection>
    {
        public RingDownConnection ToConnect { get; set; }

        public bool RecordingOnDemand { get; set; }

        /// <summary>
        /// The setter discards every assignment, so this always reads RingDownRelease.
        /// </summary>
        public override ReleaseReason ReleaseReason
        {
            get { return ReleaseReason.RingDownRelease; }
            set { }
        }

        public override string GenerateLog(string identifier)
        {
            // Turns a null from the base into an empty string, so callers never get null.
            return base.GenerateLog(identifier) ?? "";
        }

        protected override string LogToConnect(string identifier)
        {
            // A missing ToConnect logs as "ToConnect: Empty". Otherwise the connection's own log
            // is written on a new line after " - ".
            return ToConnect != null ? $"ToConnect: \n - {ToConnect.GenerateLog(identifier)}" : "ToConnect: Empty";
        }
    }
}
