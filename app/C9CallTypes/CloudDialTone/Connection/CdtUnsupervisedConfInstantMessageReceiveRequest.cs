/*
 * Wraps a CdtCompleteConferenceTransferRequest as a new connection request, keying the base
 * request by the id of its leg-one connection and giving no target device. The wrapped request
 * stays reachable through OriginalRequest, the invoke mode feeds the logged mode, and the log
 * details are empty.
 */
using System;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtUnsupervisedConfInstantMessageReceiveRequest : ConnectionRequestBase,
        IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneInvokeMode, CdtUnsupervisedConfInstantMessageReceiveResult>
    {
        public CdtCompleteConferenceTransferRequest OriginalRequest { get; }

        /// <summary>
        /// originalRequest and its LegOneConnection must not be null, because the leg's Id is read
        /// in the base constructor call before the body runs.
        /// </summary>
        public CdtUnsupervisedConfInstantMessageReceiveRequest(CdtCompleteConferenceTransferRequest originalRequest,
            CloudDialToneInvokeMode invokeMode, InvokeSource invokeSource) : base(invokeSource, 
            originalRequest.LegOneConnection.Id, null)
        {
            OriginalRequest = originalRequest;
            InvokeMode = invokeMode;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneUnsupervisedConferenceInstantMessageReceiveStrategy;
                
        protected override string LogInvokeMode() => InvokeMode.ToString();

        public Action<CdtUnsupervisedConfInstantMessageReceiveResult> ExecuteResult { get; set; }
        /// <summary>
        /// Nothing happens after execution; any follow-up comes through the settable ExecuteResult
        /// callback.
        /// </summary>
        public void PostExecution(CdtUnsupervisedConfInstantMessageReceiveResult result) {}

        public ICdtExtensionAppearanceModel Source { get; }

        public CloudDialToneInvokeMode InvokeMode { get; }

        protected override string GetRequestLogDetails() => string.Empty;
    }
}
