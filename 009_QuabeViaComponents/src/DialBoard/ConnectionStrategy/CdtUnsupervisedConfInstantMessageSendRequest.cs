/*
 * Carries the data for finishing a conference transfer as an unsupervised send. It wraps the
 * original CdtCompleteConferenceTransferRequest. CdtUnsupervisedConfInstantMessageSendStrategy
 * compares that request's two legs with the connection store before it joins, splits or holds
 * them. The request is keyed by leg two's reference number, because the base constructor receives
 * LegTwoModel.C9RefNum.
 */
using DrameNix.Common.DialPadState.InvokeAction;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using System;
using DrameNix.Common.Framework.Logging;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtUnsupervisedConfInstantMessageSendRequest : ConnectionRequestBase,
        IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneInvokeMode, CdtUnsupervisedInstantMessageSendResult>
    {
        /// <summary>
        /// A null confTransferRequest fails in the base-call argument before the body runs, since
        /// LegTwoModel is read there.
        /// </summary>
        public CdtUnsupervisedConfInstantMessageSendRequest(
            CdtCompleteConferenceTransferRequest confTransferRequest,
            CloudDialToneInvokeMode invokeMode,
            InvokeSource invokeSource,
            AudioDeviceTarget? targetDevice) : base(invokeSource, confTransferRequest.LegTwoModel.C9RefNum, targetDevice)
        {
            InvokeMode = invokeMode;
            OriginalRequest = confTransferRequest;
        }

        /// <summary>
        /// For instance, where board is being used as a perch and the next transfer is capable of splitting existing.
        /// Should an Occur, since original perch leg has been released
        /// </summary>
        public bool ShouldSplitAllExisting { get; set; }
        
        /// <summary>
        /// The strategy reads both legs, the socket outcome, its failure reason and ConferenceId
        /// from this object. Replacing it after construction changes which legs are checked.
        /// </summary>
        public CdtCompleteConferenceTransferRequest OriginalRequest { get; set; }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtUnsupervisedConfInstantMessageSendStrategy;
        /// <summary>
        /// Logs the CloudDialToneInvokeMode by its enum name. No request-specific details are added
        /// below.
        /// </summary>
        protected override string LogInvokeMode() => InvokeMode.ToString();

        public Action<CdtUnsupervisedInstantMessageSendResult> ExecuteResult { get; set; }

        public void PostExecution(CdtUnsupervisedInstantMessageSendResult result)
        {
        }

        public ICdtExtensionAppearanceModel Source { get; set; }
        public CloudDialToneInvokeMode InvokeMode { get; }
        protected override string GetRequestLogDetails() => string.Empty;
    }
}
