/*
 * Describes an unsupervised conference action on a line appearance, routed by StrategyType to the
 * unsupervised conference action strategy. The constructor captures the source, mode, target
 * device, optional recording flag and the source's last known conference id. The log helpers read
 * these back.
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
    /// Request for an unsupervised conference action on a line appearance.
    /// </summary>
    public class CdtUnsupervisedConferenceActionRequest : ConnectionRequestBase,
        IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneInvokeMode, CdtUnsupervisedConferenceActionResult>
    {
        /// <summary>
        /// source must not be null: its C9RefNum is passed to the base and its
        /// LastKnownConferenceId is read.
        /// </summary>
        public CdtUnsupervisedConferenceActionRequest(ICdtExtensionAppearanceModel source, CloudDialToneInvokeMode invokeMode, AudioDeviceTarget? targetDevice, InvokeSource invokeSource, bool? recordingOnDemand = null)
            : base(invokeSource, source.C9RefNum, targetDevice)
        {
            InvokeMode = invokeMode;
            Source = source;
            // The conference id is taken when the request is built, so a later change on the
            // source is not seen.
            ConferenceId = source.LastKnownConferenceId;
            RecordingOnDemand = recordingOnDemand;
        }

        public Action<CdtUnsupervisedConferenceActionResult> ExecuteResult { get; set; }
        public void PostExecution(CdtUnsupervisedConferenceActionResult result)
        {
            return;
        }

        /// <summary>
        /// ConferenceId has a public setter, so a caller can replace the value captured in the
        /// constructor.
        /// </summary>
        public string ConferenceId { get; set; }
        public string RequestId { get; set; }
        /// <summary>
        /// A null value means no recording preference was given.
        /// </summary>
        public bool? RecordingOnDemand { get; set; }
        public ICdtExtensionAppearanceModel Source { get; set; }
        public CloudDialToneInvokeMode InvokeMode { get; set; }
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneUnsupervisedConferenceActionStrategy;

        protected override string GetRequestLogDetails()
        {
            // Every field is written, even when empty. This differs from the line appearance
            // response log, which adds far-end details only when a number is present. InvokeMode
            // appears here as well as in LogInvokeMode.
            return $"CdtUnsupervisedConferenceActionRequest - C9Ref: {Source.C9RefNum}. " +
                   $"Extension Number: {Source.GetExtensionNumber()}. " +
                   $"Invoke Mode: {InvokeMode}. " +
                   $"Instance Id: {Source.AppearanceInstanceLabel}. Button Label: {Source.ButtonLabel}. " +
                   $"From: {InvokeSource}. " +
                   $"FarendName: {Source.FarendName}. " +
                   $"FarendNumber: {Source.FarendNumber}.";
        }

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }
    }
}
