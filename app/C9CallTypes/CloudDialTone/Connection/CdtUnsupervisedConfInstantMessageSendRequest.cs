/*
 * Carries the send step of an unsupervised conference merge and wraps the original
 * complete-conference-transfer request. The base gets leg two's reference number as its
 * identifier, and StrategyType routes the request to the send strategy.
 */
using System;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.CloudDialTone.Connection
{
     public class CdtUnsupervisedConfInstantMessageSendRequest : ConnectionRequestBase, IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneInvokeMode, CdtUnsupervisedInstantMessageSendResult>
     {
        public CdtUnsupervisedConfInstantMessageSendRequest(CdtCompleteConferenceTransferRequest confTransferRequest, CloudDialToneInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? targetDevice)
            : base(invokeSource, confTransferRequest.LegTwoModel.C9RefNum, targetDevice)
        {
            InvokeMode = invokeMode;
            OriginalRequest = confTransferRequest;
        }

        /// <summary>
        /// When true, the send strategy also collects the existing conference's appearances into
        /// ToSplit after a failed socket result, as long as a conference id is present.
        /// </summary>
        public bool ShouldSplitAllExisting { get; set; }

        public CdtCompleteConferenceTransferRequest OriginalRequest { get; set; }
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneUnsupervisedConferenceInstantMessageSendStrategy;
        protected override string LogInvokeMode() => InvokeMode.ToString();
        public Action<CdtUnsupervisedInstantMessageSendResult> ExecuteResult { get; set; }
        /// <summary>
        /// Empty, so nothing runs after the strategy returns its result.
        /// </summary>
        public void PostExecution(CdtUnsupervisedInstantMessageSendResult result)
        {
        }

        public ICdtExtensionAppearanceModel Source { get; set; }
        public CloudDialToneInvokeMode InvokeMode { get; }
        /// <summary>
        /// Adds nothing to the request log beyond the base details and the invoke mode.
        /// </summary>
        protected override string GetRequestLogDetails() => string.Empty;
    }
}
