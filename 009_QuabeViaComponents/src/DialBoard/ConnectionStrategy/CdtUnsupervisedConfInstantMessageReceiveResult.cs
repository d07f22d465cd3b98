/*
 * Result of the merge strategy: the base outcome plus whether every leg merged, a failure reason,
 * the original request and a typed connection to connect.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtUnsupervisedConfInstantMessageReceiveResult : ConnectionResultBase
    {
        public override ReleaseReason ReleaseReason { get; set; }

        /// <summary>
        /// Declared with new, so code that reads ToConnect through ConnectionResultBase sees the
        /// base property, not this one.
        /// </summary>
        public new CloudDialToneConnection ToConnect { get; set; }

        public CdtCompleteConferenceTransferRequest OriginalRequest { get; set; }

        public bool RequestValid { get; set; }

        public string FailureReason { get; set; }

        public override string GenerateLog(string identifier)
        {
            var logResult = base.GenerateLog(identifier);

            // A null base log becomes an empty string.
            return logResult ?? "";
        }

        protected override string LogToConnect(string identifier)
        {
            return ToConnect != null ? $"ToConnect: \n - {ToConnect.GenerateLog(identifier)}" : $"ToConnect: Empty";
        }
    }
}
