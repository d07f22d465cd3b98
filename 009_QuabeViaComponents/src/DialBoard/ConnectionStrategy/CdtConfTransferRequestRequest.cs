/*
 * Wraps a conference/transfer request on cloud dial tone legs for the CdtConfTransferRequest
 * strategy. The base request is keyed by leg two's C9RefNum rather than leg one's. The log text
 * describes both legs and the conference action, and adds the SFU details only when an SFU mode is
 * set.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;
using QuabeVia.Components.Cdt;
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtConfTransferRequestRequest : ConnectionRequestBase, IConnectionRequest<ICdtExtensionAppearanceModel,CloudDialToneInvokeMode,CdtConfTransferRequestResult>
    {
        /// <summary>
        /// confTransferRequest must not be null: its LegTwoModel.C9RefNum is read in the base call
        /// before the body runs.
        /// </summary>
        public CdtConfTransferRequestRequest(CdtCompleteConferenceTransferRequest confTransferRequest, CloudDialToneInvokeMode invokeMode, AudioDeviceTarget? targetDevice, InvokeSource invokeSource) 
            :base(invokeSource, confTransferRequest.LegTwoModel.C9RefNum, targetDevice)
        {
            InvokeMode = invokeMode;
            ConfTransferSipRequest = confTransferRequest;
        }

        public Action<CdtConfTransferRequestResult> ExecuteResult { get; set; }
        /// <summary>
        /// No post-execution work is done for this request.
        /// </summary>
        public void PostExecution(CdtConfTransferRequestResult result)
        {
        }

        protected override string GetRequestLogDetails()
        {
            // Logs the request id, leg one's reference, both legs' extension numbers and the
            // conference action.
            string logString = $"RequestId: {ConfTransferSipRequest.RequestId} LegOneC9Ref: {ConfTransferSipRequest?.LegOneModel.C9RefNum}. Leg One Extension Number: {ConfTransferSipRequest?.LegOneModel.GetExtensionNumber()}. " +
                               $"Leg Two Extension Number: {ConfTransferSipRequest?.LegTwoModel.GetExtensionNumber()}. ConferenceAction: {ConfTransferSipRequest?.ConferenceAction} ";
            // With SfuMode.None the text ends after the conference action; otherwise the mode,
            // conference id and socket result are appended.
            if (ConfTransferSipRequest != null &&  ConfTransferSipRequest.SfuMode != SfuMode.None)
            {
                logString += $"SfuMode: {ConfTransferSipRequest.SfuMode}. ConferenceId: {ConfTransferSipRequest.ConferenceId} SocketResultSucceed: {ConfTransferSipRequest.SocketResultSucceed}";
            }

            return logString;
        }

        public CdtCompleteConferenceTransferRequest ConfTransferSipRequest { get; set; }

        /// <summary>
        /// The constructor does not assign Source, so it stays null unless set afterwards.
        /// </summary>
        public ICdtExtensionAppearanceModel Source { get; set; }


        public CloudDialToneInvokeMode InvokeMode { get; set; }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtConfTransferRequest;

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }
    }
}
