/*
 * Outcome of a conference/transfer request: a success flag, a failure reason, a settable release
 * reason and at most one cloud dial tone connection to connect.
 */
using System.Reactive;
using System.Reactive.Subjects;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtConfTransferRequestResult : ConnectionResultBase, IConnectionResult<CloudDialToneConnection>
    {
        public bool Succeed { get; set; }

        public string FailureReason { get; set; }

        public override ReleaseReason ReleaseReason { get; set; }

        public CloudDialToneConnection ToConnect { get; set; }

        public override string GenerateLog(string identifier)
        {
            // Replaces a null base log with an empty string, so callers never receive null from
            // this result.
            return base.GenerateLog(identifier) ?? "";
        }

        protected override string LogToConnect(string identifier)
        {
            // Writes "ToConnect: Empty" when no connection is set.
            return ToConnect != null ? $"ToConnect: \n - {ToConnect.GenerateLog(identifier)}" : $"ToConnect: Empty";
        }
    }
}
