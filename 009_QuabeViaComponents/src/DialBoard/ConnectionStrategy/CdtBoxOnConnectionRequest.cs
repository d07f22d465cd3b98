/*
 * Carries one box-on press on a cloud dial tone extension appearance to the CdtBoxOn strategy. It
 * holds the appearance model, the boxed-on invoke mode, an optional target device and whether the
 * press is a momentary release. The base request receives the invoke source, the appearance's
 * C9RefNum and the target device, and the two overrides supply the text the base logs.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;
using System;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtBoxOnConnectionRequest : ConnectionRequestBase, IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneBoxedOnInvokeMode, CdtBoxOnConnectionResult>
    {
        /// <summary>
        /// source is dereferenced for its C9RefNum in the base call before the body runs, so it
        /// must not be null.
        /// </summary>
        public CdtBoxOnConnectionRequest(ICdtExtensionAppearanceModel source, CloudDialToneBoxedOnInvokeMode invokeMode, AudioDeviceTarget? targetDevice, InvokeSource invokeSource, bool isMomentaryRelease = false) : base(invokeSource, source.C9RefNum, targetDevice)
        {
            InvokeMode = invokeMode;
            IsMomentaryRelease = isMomentaryRelease;
            Source = source;
        }

        public Action<CdtBoxOnConnectionResult> ExecuteResult { get; set; }
        /// <summary>
        /// No post-execution work is done for box-on requests.
        /// </summary>
        public void PostExecution(CdtBoxOnConnectionResult result)
        {
        }

        public string RequestId { get; set; }

        public ICdtExtensionAppearanceModel Source { get; set; }

        public CloudDialToneBoxedOnInvokeMode InvokeMode { get; set; }

        /// <summary>
        /// Fixed at construction and false unless the caller passes true.
        /// </summary>
        public bool IsMomentaryRelease { get; }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtBoxOn;

        protected override string GetRequestLogDetails()
        {
            // Logs the extension, instance label, button label and far-end name and number of the
            // source appearance.
            return $"Extension Number: {Source.GetExtensionNumber()}. Instance Id: {Source.AppearanceInstanceLabel}. " +
                   $"Button Label: {Source.ButtonLabel}. FarendName: {Source.FarendName}. FarendNumber: {Source.FarendNumber}.";
        }

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }
    }
}
