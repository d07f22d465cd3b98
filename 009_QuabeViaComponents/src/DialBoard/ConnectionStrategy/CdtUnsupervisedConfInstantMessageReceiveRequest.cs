/*
 * Carries a completed conference-transfer request and an invoke mode to the strategy that settles
 * each leg after the merge. The constructor hands leg one's connection id to the base, so the
 * request is keyed by that leg. PostExecution does nothing.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;
using System;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtUnsupervisedConfInstantMessageReceiveRequest : ConnectionRequestBase, IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneInvokeMode, CdtUnsupervisedConfInstantMessageReceiveResult>
    {
        public CdtCompleteConferenceTransferRequest OriginalRequest { get; }

        /// <summary>
        /// originalRequest and its LegOneConnection must be non-null, because the base call
        /// dereferences them before the constructor body runs.
        /// </summary>
        public CdtUnsupervisedConfInstantMessageReceiveRequest(CdtCompleteConferenceTransferRequest originalRequest, CloudDialToneInvokeMode invokeMode,
            InvokeSource invokeSource) : base(invokeSource, originalRequest.LegOneConnection.Id, default)
        {
            OriginalRequest = originalRequest;
            InvokeMode = invokeMode;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.StandardUnsupervisedConfInstantMessageReceive;

        protected override string LogInvokeMode() => InvokeMode.ToString();

        public ICdtExtensionAppearanceModel Source { get; }

        public CloudDialToneInvokeMode InvokeMode { get; }

        public Action<CdtUnsupervisedConfInstantMessageReceiveResult> ExecuteResult { get; set; }

        /// <summary>
        /// Returns an empty string, so the request log adds no detail beyond what the base writes.
        /// </summary>
        protected override string GetRequestLogDetails() => string.Empty;

        public void PostExecution(CdtUnsupervisedConfInstantMessageReceiveResult result)
        {
        }
    }
}
