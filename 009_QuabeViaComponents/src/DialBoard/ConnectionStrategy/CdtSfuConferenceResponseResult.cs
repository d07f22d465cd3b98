/*
 * Reports how a conference completion response was settled. It records whether the request is
 * still valid and why it failed. It also holds which leg connections to connect or release, and
 * whether the second leg should be resumed, decoupled or moved to another device.
 */
using IAppearanceModel = QuabeVia.Components.Cdt.ICdtExtensionAppearanceModel;
using CdtExtensionAppearanceRequest = QuabeVia.Components.Cdt.CdtExtensionAppearanceRequest;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtSfuConferenceResponseResult : ConnectionResultBase, IConnectionResult<CloudDialToneConnection>
    {
        public override ReleaseReason ReleaseReason { get; set; }
        public bool ShouldResumeLeg2 { get; set; }
        public bool ShouldDecoupleLeg2 { get; set; }
        public bool RequestValid { get; set; }
        public string FailureReason { get; set; }
        public CdtCompleteConferenceTransferRequest OriginalRequest { get; set; }
        /// <summary>
        /// Set only on a Reject answer, when leg two is not resumed and sits on a different device
        /// from leg one.
        /// </summary>
        public CloudDialToneConnection Leg2ToSwitchDevice { get; set; }
        public bool ShouldGenerateARForAddLeg { get; set; }

        protected override string LogToConnect(string identifier)
        {
            return ToConnect != null ? "ToConnect: \n - " + ToConnect.GenerateLog(identifier) : "ToConnect: Empty";
        }

        public CloudDialToneConnection ToConnect { get; set; }
    }
}
