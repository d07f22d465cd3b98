/*
 * Carries the outcome of a conference-transfer backend response back to the caller. RequestValid
 * and FailureReason report a stale request, while ToConnect, the two flags and Leg2ToSwitchDevice
 * tell the caller how to rebuild the joined call.
 */
using C9CallTypes.CloudDialTone.Contracts.Connection;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtConfTransferResponseResult : ConnectionResultBase, IConnectionResult<ICloudDialToneConnection>
    {
        public override ReleaseReason ReleaseReason { get; set; }
        public ICloudDialToneConnection ToConnect { get; set; }
        public CdtCompleteConferenceTransferRequest OriginalRequest { get; set; }
        public bool ShouldResumeLeg2 { get; set; }
        public bool ShouldGenerateARForAddLeg { get; set; }
        /// <summary>
        /// Left null by CdtConfTransferResponseStrategy unless leg two is not resumed and sits on a
        /// different device from leg one.
        /// </summary>
        public CloudDialToneConnection Leg2ToSwitchDevice { get; set; }

        /// <summary>
        /// Set false when the legs or the request id no longer match; the strategy then returns
        /// with only ToRelease filled.
        /// </summary>
        public bool RequestValid { get; set; }

        public string FailureReason { get; set; }

        public override string GenerateLog(string identifier)
        {
            return base.GenerateLog(identifier) ?? "";
        }

        protected override string LogToConnect(string identifier)
        {
            return ToConnect != null
                ? "ToConnect: \n - " + ToConnect.GenerateLog(identifier)
                : "ToConnect: Empty";
        }
    }
}
