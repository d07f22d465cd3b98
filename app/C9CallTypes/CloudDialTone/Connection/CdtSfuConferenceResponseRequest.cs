/*
 * Carries an SFU reply for a conference transfer to CdtSfuConferenceResponseStrategy. That
 * strategy compares the legs captured in OriginalRequest with those now in the store, then acts on
 * InvokeMode. Only the original request, the mode and the invoke source are kept, and no target
 * device is passed to the base.
 */
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.CloudDialTone.Connection
{

    /// <summary>
    /// Carries the result of an SFU conference join back to the strategy, keyed by leg 1's
    /// connection id.
    /// </summary>
    public class CdtSfuConferenceResponseRequest : ConnectionRequestBase,
        IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneInvokeMode, CdtSfuConferenceResponseResult>
    {
        public CdtCompleteConferenceTransferRequest OriginalRequest { get; }

        /// <summary>
        /// originalRequest and its LegOneConnection must be non-null, because the Id is read while
        /// calling the base constructor.
        /// </summary>
        public CdtSfuConferenceResponseRequest(CdtCompleteConferenceTransferRequest originalRequest, CloudDialToneInvokeMode invokeMode, InvokeSource invokeSource)
            : base(invokeSource, originalRequest.LegOneConnection.Id, null)
        {
            OriginalRequest = originalRequest;
            InvokeMode = invokeMode;
        }
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneSfuConferenceResponseStrategy;

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }

        protected override string GetRequestLogDetails()
        {
            // The logged RequestId is the value the strategy compares with leg 1's pending request
            // to detect stale replies.
            return "RequestId: " + OriginalRequest.RequestId;
        }

        public Action<CdtSfuConferenceResponseResult> ExecuteResult { get; set; }
        public void PostExecution(CdtSfuConferenceResponseResult result)
        {
            return;
        }
        /// <summary>
        /// Source is never assigned, so it is always null.
        /// </summary>
        public ICdtExtensionAppearanceModel Source { get; }
        public CloudDialToneInvokeMode InvokeMode { get; }
    }
}
