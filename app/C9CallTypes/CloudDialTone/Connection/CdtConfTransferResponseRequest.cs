/*
 * Carries a backend response to a pending merge into the response strategy, which looks up both
 * legs by Leg1C9Ref and Leg2C9Ref and checks RequestId against the request held on leg one.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System;

namespace C9CallTypes.CloudDialTone.Connection
{
    /// <summary>
    /// Carries the backend response to a conference transfer. RequestId must equal the pending
    /// request's id or the response is treated as stale.
    /// </summary>
    public class CdtConfTransferResponseRequest : ConnectionRequestBase, IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneInvokeMode, CdtConfTransferResponseResult>
    {
        /// <summary>
        /// The base gets an empty reference and no device, so the legs are found only through the
        /// two stored references.
        /// </summary>
        public CdtConfTransferResponseRequest(string refId, string leg1C9ref, string leg2C9ref, CloudDialToneInvokeMode invokeMode,
            InvokeSource invokeSource) : base(invokeSource, string.Empty, null)
        {
            InvokeMode = invokeMode;
            RequestId = refId;
            Leg1C9Ref = leg1C9ref;
            Leg2C9Ref = leg2C9ref;
        }

        public Action<CdtConfTransferResponseResult> ExecuteResult { get; set; }

        /// <summary>
        /// Intentionally does nothing.
        /// </summary>
        public void PostExecution(CdtConfTransferResponseResult result)
        {
        }

        protected override string GetRequestLogDetails()
        {
            // String concatenation turns a null id or reference into empty text, so building this
            // log does not throw.
            return "RequestId: " + RequestId + " LegOneC9Ref: " + Leg1C9Ref + ". LegTwoC9Ref: " + Leg2C9Ref;
        }

        /// <summary>
        /// A mismatch with the pending request's id makes the strategy release the legs.
        /// </summary>
        public string RequestId { get; set; }
        public string Leg1C9Ref { get; }
        public string Leg2C9Ref { get; }
        public ICdtExtensionAppearanceModel Source { get; set; }
        /// <summary>
        /// Only MergeConferenceJoinee and ConferenceUnsupervisedMergeRevert lead the strategy to
        /// rebuild or revert the legs.
        /// </summary>
        public CloudDialToneInvokeMode InvokeMode { get; set; }
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneConfTransferResponseStrategy;

        protected override string LogInvokeMode() => InvokeMode.ToString();
    }
}
