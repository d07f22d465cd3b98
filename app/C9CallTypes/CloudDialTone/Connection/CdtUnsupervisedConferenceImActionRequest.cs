/*
 * Request for the Im action strategy that implements IConnectionRequest directly instead of
 * deriving from ConnectionRequestBase. It therefore supplies its own invoke source, strategy type,
 * target device, queue flag and log text. It carries a meeting id and a CloudDialToneImInvokeMode,
 * and its result type is the one the unsupervised conference action strategy returns.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using System;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtUnsupervisedConferenceImActionRequest : IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneImInvokeMode, CdtUnsupervisedConferenceActionResult>
    {
        public CdtUnsupervisedConferenceImActionRequest(string meetingId, CloudDialToneImInvokeMode invokeMode,
            InvokeSource invokeSource)
        {
            MeetingId = meetingId;
            InvokeMode = invokeMode;
            InvokeSource = invokeSource;
        }

        public InvokeSource InvokeSource { get; }

        public ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneImActionStrategy;
        /// <summary>
        /// No target device is requested, and AwaitQueueTask is always false.
        /// </summary>
        public AudioDeviceTarget? TargetDevice => null;
        public bool AwaitQueueTask => false;
        public Action<CdtUnsupervisedConferenceActionResult> ExecuteResult { get; set; }
        /// <summary>
        /// Nothing happens after execution; any follow-up comes through the settable ExecuteResult
        /// callback.
        /// </summary>
        public void PostExecution(CdtUnsupervisedConferenceActionResult result) {}

        public string MeetingId { get; }

        public ICdtExtensionAppearanceModel Source { get; }

        public CloudDialToneImInvokeMode InvokeMode { get; }

        /// <summary>
        /// With identifier x and meeting m1 the text reads "ButtonStore Strategy Request. Log
        /// Identifier: x, StrategyType: CloudDialToneImActionStrategy MeetingId: m1, " followed by
        /// the invoke mode and invoke source.
        /// </summary>
        public string GenerateLog(string identifier) => $"ButtonStore Strategy Request. Log Identifier: {identifier}, " +
            $"StrategyType: {StrategyType} MeetingId: {MeetingId}, " +
            $"InvokeMode: {InvokeMode}, InvokeSource: {InvokeSource}.";
    }
}
