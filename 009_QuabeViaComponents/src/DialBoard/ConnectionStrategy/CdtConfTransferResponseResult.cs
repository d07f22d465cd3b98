/*
 * Holds the outcome of a conference-transfer response: the connection to bring up, the original
 * request, flags for resuming leg 2 or generating an AR for the added leg, and the leg needing a
 * device switch. RequestValid and FailureReason report an aborted merge.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtConfTransferResponseResult : ConnectionResultBase,
        IConnectionResult<CloudDialToneConnection>
    {
        public override ReleaseReason ReleaseReason { get; set; }

        public CloudDialToneConnection ToConnect { get; set; }

        public CdtCompleteConferenceTransferRequest OriginalRequest { get; set; }

        public bool ShouldResumeLeg2 { get; set; }

        public bool ShouldGenerateARForAddLeg { get; set; }

        public CloudDialToneConnection Leg2ToSwitchDevice { get; set; }

        public bool RequestValid { get; set; }

        public string FailureReason { get; set; }

        public override string GenerateLog(string identifier)
        {
            // A null log from the base is turned into an empty string.
            return base.GenerateLog(identifier) ?? "";
        }

        protected override string LogToConnect(string identifier)
        {
            if (ToConnect != null)
            {
                return "ToConnect: \n - " + ToConnect.GenerateLog(identifier);
            }

            return "ToConnect: Empty";
        }
    }
}
