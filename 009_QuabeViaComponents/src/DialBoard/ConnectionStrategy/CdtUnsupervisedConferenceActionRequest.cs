/*
 * Asks for an action on an unsupervised conference for one extension appearance. The conference id
 * comes from the appearance's last known conference, and optional on-demand recording is passed
 * through. Its log details read the appearance without null checks, so Source must be set whenever
 * logging runs.
 */
using System;
using IAppearanceModel = QuabeVia.Components.Cdt.ICdtExtensionAppearanceModel;
using CloudDialToneInvokeMode = DrameNix.Common.DialPadState.CallConnections.CloudDialToneInvokeMode;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtUnsupervisedConferenceActionRequest : ConnectionRequestBase, IConnectionRequest<IAppearanceModel, CloudDialToneInvokeMode, CdtUnsupervisedConferenceActionResult>
    {
        /// <summary>
        /// source must not be null: its C9RefNum and LastKnownConferenceId are read during
        /// construction.
        /// </summary>
        public CdtUnsupervisedConferenceActionRequest(IAppearanceModel source, CloudDialToneInvokeMode invokeMode, AudioDeviceTarget? targetDevice, InvokeSource invokeSource, bool? recordingOnDemand = default)
            : base(invokeSource, source.C9RefNum, targetDevice)
        {
            InvokeMode = invokeMode;
            Source = source;
            // ConferenceId is read from the appearance only here. Later changes to
            // LastKnownConferenceId are not seen unless the property is set again.
            ConferenceId = source.LastKnownConferenceId;
            RecordingOnDemand = recordingOnDemand;
        }

        public Action<CdtUnsupervisedConferenceActionResult> ExecuteResult { get; set; }

        public void PostExecution(CdtUnsupervisedConferenceActionResult result)
        {
        }

        public string ConferenceId { get; set; }
        /// <summary>
        /// RequestId is not set by the constructor and stays null until a caller assigns it.
        /// </summary>
        public string RequestId { get; set; }
        public bool? RecordingOnDemand { get; set; }

        public IAppearanceModel Source { get; set; }
        public CloudDialToneInvokeMode InvokeMode { get; set; }
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtUnsupervisedConferenceAction;

        protected override string GetRequestLogDetails()
        {
            return $"CdtUnsupervisedConferenceActionRequest - C9Ref: {Source.C9RefNum}. Extension Number: {Source.GetExtensionNumber()}. Invoke Mode: {InvokeMode}. " +
                $"Instance Id: {Source.AppearanceInstanceLabel}. Button Label: {Source.ButtonLabel}. From: {InvokeSource}. " +
                "FarendName: " + Source.FarendName + ". FarendNumber: " + Source.FarendNumber + ".";
        }

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }
    }
}
