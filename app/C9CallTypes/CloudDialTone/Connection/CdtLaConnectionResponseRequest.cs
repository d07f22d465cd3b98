/*
 * Carries a line appearance response to CdtLaConnectionResponseStrategy, which shares its
 * StrategyType. That strategy looks up RequestId in the connection store to find the pending
 * connection, then uses InvokeMode to connect it, release it or hold another call. The base
 * receives the source's C9RefNum and the optional target device, and the log helpers build their
 * text from Source and InvokeMode.
 */
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System;
using MineTra.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.CloudDialTone.Connection
{
    /// <summary>
    /// Request raised when a response arrives for a line appearance request, matched by RequestId.
    /// </summary>
    public class CdtLaConnectionResponseRequest : ConnectionRequestBase,
        IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneInvokeMode, CdtLaConnectionResponseResult>
    {
        /// <summary>
        /// source may be null. The base then gets a null reference number, but RequestId still
        /// comes from msgRef.
        /// </summary>
        public CdtLaConnectionResponseRequest(string msgRef, ICdtExtensionAppearanceModel source, CloudDialToneInvokeMode invokeMode, AudioDeviceTarget? targetDevice, InvokeSource invokeSource)
            : base(invokeSource, source?.C9RefNum, targetDevice)
        {
            InvokeMode = invokeMode;
            Source = source;
            // RequestId is the key the response strategy matches against the store. It is separate
            // from the C9RefNum handed to the base.
            RequestId = msgRef;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneLaResponseStrategy;

        public Action<CdtLaConnectionResponseResult> ExecuteResult { get; set; }
        public void PostExecution(CdtLaConnectionResponseResult result)
        {
            return;
        }
        public string RequestId { get; set; }

        public ICdtExtensionAppearanceModel Source { get; set; }
        public CloudDialToneInvokeMode InvokeMode { get; set; }

        protected override string GetRequestLogDetails()
        {
            // Each Source member is null-guarded, but ExtensionViewModel itself is not.
            string retVal = "RequestId: " + RequestId + ". Extension Number: " + Source?.ExtensionViewModel.ExtensionNumber +
                            ". IInstance Id: " + Source?.AppearanceInstanceLabel + ". Button Label: " +
                            Source?.ButtonLabel + ". ";
            // The far-end details are added only when a far-end number is present.
            if (!string.IsNullOrWhiteSpace(Source?.FarendNumber))
            {
                retVal = retVal + "Farend Name: " + Source?.FarendName + ". Farend Number: " +
                         Source?.FarendNumber +
                         ".";
            }

            return retVal;
        }

        protected override string LogInvokeMode()
        {
            // The log shows the enum member name, such as SelectLine or Error.
            return InvokeMode.ToString();
        }
    }
}
