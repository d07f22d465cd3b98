/*
 * Result of receiving the unsupervised conference message. Every member is settable, carrying the
 * release reason, the connection to join, the wrapped transfer request, a validity flag and a
 * failure reason.
 */
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtUnsupervisedConfInstantMessageReceiveResult : 
        ConnectionResultBase,
        IConnectionResult<ICloudDialToneConnection>
    {
        public override ReleaseReason ReleaseReason { get; set; }

        public ICloudDialToneConnection ToConnect { get; set; }

        public CdtCompleteConferenceTransferRequest OriginalRequest { get; set; }

        public bool RequestValid { get; set; }

        public string FailureReason { get; set; }

        public override string GenerateLog(string identifier) => $"{base.GenerateLog(identifier)}";

        /// <summary>
        /// Logs a placeholder when there is no connection to join, and otherwise the connection's
        /// own log on an indented line.
        /// </summary>
        protected override string LogToConnect(string identifier) => ToConnect == null ? "ToConnect: Empty" : $"ToConnect: \n - {ToConnect.GenerateLog(identifier)}";
    }
}
