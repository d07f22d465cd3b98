/*
 * Wraps a CdtExtensionAppearanceRequest as a connection request for the line-appearance strategy,
 * keyed by the source's C9RefNum. Log details come from the source's extension and dialled number
 * and, when one is present, the speed dial the call came from.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System;

namespace C9CallTypes.CloudDialTone.Connection
{
    /// <summary>
    /// Asks for a call to be placed on a line appearance. The DORBEDEX reference comes from the
    /// source request.
    /// </summary>
    public class CdtLaConnectionRequestRequest : ConnectionRequestBase, IConnectionRequest<CdtExtensionAppearanceRequest, CloudDialToneInvokeMode, CdtLaConnectionRequestResult>
    {
        /// <summary>
        /// source must not be null, because its C9RefNum is read in the base call before the body
        /// runs.
        /// </summary>
        public CdtLaConnectionRequestRequest(CdtExtensionAppearanceRequest source, CloudDialToneInvokeMode invokeMode,
            AudioDeviceTarget? targetDevice, InvokeSource invokeSource)
            : base(invokeSource, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
        }

        public CdtExtensionAppearanceRequest Source { get; set; }
        public CloudDialToneInvokeMode InvokeMode { get; set; }
        public Action<CdtLaConnectionRequestResult> ExecuteResult { get; set; }

        /// <summary>
        /// Nothing happens after execution.
        /// </summary>
        public void PostExecution(CdtLaConnectionRequestResult result)
        { }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneLaRequestStrategy;

        /// <summary>
        /// Source.Extension must be set, because ExtensionNumber is read in every case. For
        /// example, extension 201 dialling 5550100 gives "Extension Number: 201. Number to dial:
        /// 5550100.", and speed-dial details are appended only when SpeedDialInvokedFrom is set.
        /// </summary>
        protected override string GetRequestLogDetails()
        {
            string logDetails = "Extension Number: " + Source.Extension.ExtensionNumber + ". Number to dial: " + Source.Number + ".";
            if (Source.SpeedDialInvokedFrom != null)
            {
                logDetails += " Speed Dial Invoked From - C9Ref: " + Source.SpeedDialInvokedFrom.C9RefNum +
                              ". Button Label: " + Source.SpeedDialInvokedFrom.ButtonLabel +
                              ". Button Content: " + Source.SpeedDialInvokedFrom.ButtonContentString + ".";
            }
            return logDetails;
        }

        protected override string LogInvokeMode() => InvokeMode.ToString();
    }
}
