/*
 * Carries a response to a pending cloud dial tone request: the message reference that identifies
 * it, the appearance it concerns and how it was answered. CdtLaConnectionResponseStrategy uses
 * these to find and settle the stored connection. The base receives the appearance's C9RefNum, or
 * null when no appearance is given.
 */
using System;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using IAppearanceModel = QuabeVia.Components.Cdt.ICdtExtensionAppearanceModel;
using CloudDialToneInvokeMode = DrameNix.Common.DialPadState.CallConnections.CloudDialToneInvokeMode;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtLaConnectionResponseRequest : ConnectionRequestBase, IConnectionRequest<IAppearanceModel, CloudDialToneInvokeMode, CdtLaConnectionResponseResult>
    {
        public CdtLaConnectionResponseRequest(string msgRef, IAppearanceModel source, CloudDialToneInvokeMode invokeMode, AudioDeviceTarget? targetDevice, InvokeSource invokeSource)
            : base(invokeSource, source?.C9RefNum, targetDevice)
        {
            InvokeMode = invokeMode;
            Source = source;
            // RequestId holds the message reference, which the strategy passes to the connection
            // store's Match to find the pending connection.
            RequestId = msgRef;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtLaConnectionResponse;

        public Action<CdtLaConnectionResponseResult> ExecuteResult { get; set; }

        public void PostExecution(CdtLaConnectionResponseResult result)
        {
        }

        public string RequestId { get; set; }

        public IAppearanceModel Source { get; set; }

        public CloudDialToneInvokeMode InvokeMode { get; set; }

        protected override string GetRequestLogDetails()
        {
            var log = "RequestId: " + RequestId +
                      ". Extension Number: " + Source?.ExtensionViewModel.ExtensionNumber +
                      ". IInstance Id: " + Source?.AppearanceInstanceLabel +
                      ". Button Label: " + Source?.ButtonLabel + ". ";

            // Far end details are appended only when a far end number is present. A null Source
            // also skips them, because the null-conditional yields null and IsNullOrWhiteSpace
            // treats that as blank.
            if(!String.IsNullOrWhiteSpace(Source?.FarendNumber))
            {
                log += "Farend Name: " + Source?.FarendName + ". Farend Number: " + Source?.FarendNumber + ".";

            }

            return log;
        }

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }
    }
}
