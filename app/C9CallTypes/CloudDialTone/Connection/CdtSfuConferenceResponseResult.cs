/*
 * Result of finishing an SFU conference. RequestValid and FailureReason report whether the request
 * went through. ShouldResumeLeg2, ShouldDecoupleLeg2 and ShouldGenerateARForAddLeg tell the caller
 * what to do with leg two. Leg2ToSwitchDevice holds the leg two to move when it sits on another
 * device.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtSfuConferenceResponseResult : ConnectionResultBase, IConnectionResult<ICloudDialToneConnection>
    {
        public override ReleaseReason ReleaseReason { get; set; }
        public bool ShouldResumeLeg2 { get; set; }
        public bool ShouldDecoupleLeg2 { get; set; }
        public bool RequestValid { get; set; }
        public string FailureReason { get; set; }
        public CdtCompleteConferenceTransferRequest OriginalRequest { get; set; }

        /// <summary>
        /// Set only when leg two is not being resumed and its device differs from leg one's.
        /// </summary>
        public CloudDialToneConnection Leg2ToSwitchDevice { get; set; }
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

        public ICloudDialToneConnection ToConnect { get; set; }
        public bool ShouldGenerateARForAddLeg { get; set; }
    }
}
