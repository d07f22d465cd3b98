/*
 * Result of a conference-transfer request, where Succeed and FailureReason say whether the merge
 * went through, apart from the base Outcome, and ToConnect is written to the log.
 */
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtConfTransferRequestResult : ConnectionResultBase, IConnectionResult<CloudDialToneConnection>
    {
        public bool Succeed { get; set; }
        public string FailureReason { get; set; }
        public override ReleaseReason ReleaseReason { get; set; }
        public CloudDialToneConnection ToConnect { get; set; }

        /// <summary>
        /// A null base log becomes an empty string, so callers always get a string back.
        /// </summary>
        public override string GenerateLog(string identifier)
        {
            return base.GenerateLog(identifier) ?? "";
        }

        /// <summary>
        /// Writes "ToConnect: Empty" when nothing is set, and otherwise the connection's own log
        /// under a "ToConnect:" heading.
        /// </summary>
        protected override string LogToConnect(string identifier)
        {
            return ToConnect != null
                ? "ToConnect: \n - " + ToConnect.GenerateLog(identifier)
                : "ToConnect: Empty";
        }
    }
}
