/*
 * Carries the first dialled leg to CdtLaConnectionRequestStrategy: the extension-appearance
 * request, an invoke mode and an optional target device. It also builds a log line from the
 * extension, the dialled number and, when present, the speed dial button that started the call.
 */
using System;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    /// <summary>
    /// Represents the first CDTECS leg when a number is dialed
    /// </summary>
    public class CdtLaConnectionRequestRequest : ConnectionRequestBase,
        IConnectionRequest<CdtExtensionAppearanceRequest, CloudDialToneInvokeMode, CdtLaConnectionRequestResult>
    {
        /// <summary>
        /// source.C9RefNum is read in the base call, so source must not be null when this request
        /// is constructed.
        /// </summary>
        public CdtLaConnectionRequestRequest(CdtExtensionAppearanceRequest source,
            CloudDialToneInvokeMode invokeMode, AudioDeviceTarget? targetDevice, InvokeSource invokeSource) :
            base(invokeSource, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
        }

        public CdtExtensionAppearanceRequest Source { get; set; }

        public CloudDialToneInvokeMode InvokeMode { get; set; }

        /// <summary>
        /// Callback slot for the result; nothing in this class invokes it.
        /// </summary>
        public Action<CdtLaConnectionRequestResult> ExecuteResult { get; set; }

        /// <summary>
        /// No follow-up work is done after execution.
        /// </summary>
        public void PostExecution(CdtLaConnectionRequestResult result)
        {
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtLaConnectionRequest;

        protected override string GetRequestLogDetails()
        {
            // For extension 200 dialling 123, this gives "Extension Number: 200. Number to dial:
            // 123." and the speed dial details are appended after it.
            var details = $"Extension Number: {Source.Extension.ExtensionNumber}. Number to dial: {Source.Number}.";
            
            if (Source.SpeedDialInvokedFrom != null)
            {
                details += $" Speed Dial Invoked From - C9Ref: {Source.SpeedDialInvokedFrom.C9RefNum}. Button " +
                           $"Label: {Source.SpeedDialInvokedFrom.ButtonLabel}. Button Content: " +
                           $"{Source.SpeedDialInvokedFrom.ButtonContentString}.";
            }

            return details;
        }

        protected override string LogInvokeMode() => InvokeMode.ToString();
    }
}
