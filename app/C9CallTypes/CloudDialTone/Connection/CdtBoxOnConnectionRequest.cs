/*
 * Request that routes a Cloud Dial Tone "box on" action for one extension appearance to the box-on
 * strategy. It carries the source model, the box-on invoke mode and the momentary-release flag. It
 * also supplies the text used for request logging.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtBoxOnConnectionRequest : ConnectionRequestBase, IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneBoxedOnInvokeMode, CdtBoxOnConnectionResult>
    {
        /// <summary>
        /// The source's C9RefNum is read here for the base class, so source must not be null.
        /// </summary>
        public CdtBoxOnConnectionRequest(ICdtExtensionAppearanceModel source, CloudDialToneBoxedOnInvokeMode invokeMode,
            AudioDeviceTarget? targetDevice, InvokeSource invokeSource, bool isMomentaryRelease = false) : base(invokeSource, source.C9RefNum, targetDevice)
        {
            InvokeMode = invokeMode;
            IsMomentaryRelease = isMomentaryRelease;
            Source = source;
        }

        public Action<CdtBoxOnConnectionResult> ExecuteResult { get; set; }

        public void PostExecution(CdtBoxOnConnectionResult result)
        {
            // No post-processing has to be done
        }

        public string RequestId { get; set; }

        public ICdtExtensionAppearanceModel Source { get; set; }

        public CloudDialToneBoxedOnInvokeMode InvokeMode { get; set; }

        /// <summary>
        /// Get-only, so it is fixed at construction; it defaults to false.
        /// </summary>
        public bool IsMomentaryRelease { get; }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneBoxOnStrategy;

        protected override string GetRequestLogDetails()
        {
            // Null label or name values appear as empty text, since string concatenation treats
            // null as "".
            return "Extension Number: " + Source.GetExtensionNumber() +
                   ". Instance Id: " + Source.AppearanceInstanceLabel +
                   ". Button Label: " + Source.ButtonLabel +
                   ". FarendName: " + Source.FarendName +
                   ". FarendNumber: " + Source.FarendNumber + ".";
        }

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }
    }
}
