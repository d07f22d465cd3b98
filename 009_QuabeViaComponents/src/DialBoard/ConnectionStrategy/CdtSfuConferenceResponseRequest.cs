/*
 * Describes the answer to a conference completion that joins two call legs. It keeps the original
 * CdtCompleteConferenceTransferRequest so the strategy can compare its legs with the store. The
 * base is keyed by the first leg's connection Id.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using MineTra.Contracts;
using IAppearanceModel = QuabeVia.Components.Cdt.ICdtExtensionAppearanceModel;
using QuabeVia.Components.Cdt;
using System;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtSfuConferenceResponseRequest : ConnectionRequestBase, IConnectionRequest<IAppearanceModel, CloudDialToneInvokeMode, CdtSfuConferenceResponseResult>
    {
        public CdtCompleteConferenceTransferRequest OriginalRequest { get; }

        /// <summary>
        /// originalRequest must not be null, since its LegOneConnection.Id is read before the body
        /// runs.
        /// </summary>
        public CdtSfuConferenceResponseRequest(CdtCompleteConferenceTransferRequest originalRequest, CloudDialToneInvokeMode invokeMode, InvokeSource invokeSource)
            : base(invokeSource,  originalRequest.LegOneConnection.Id)
        {
            OriginalRequest = originalRequest;
            InvokeMode = invokeMode;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtSfuConferenceResponse;

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }

        protected override string GetRequestLogDetails()
        {
            return "RequestId: " + OriginalRequest.RequestId;
        }

        public Action<CdtSfuConferenceResponseResult> ExecuteResult { get; set; }

        public void PostExecution(CdtSfuConferenceResponseResult result)
        {
        }

        /// <summary>
        /// Source has no setter and is never assigned here, so it stays null.
        /// </summary>
        public IAppearanceModel Source { get; }

        public CloudDialToneInvokeMode InvokeMode { get; }
    }
}
