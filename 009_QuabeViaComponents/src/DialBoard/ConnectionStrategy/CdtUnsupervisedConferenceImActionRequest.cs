/*
 * Request for the instant-message conference action, keyed by a meeting id and an IM invoke mode.
 * It implements the request interface directly instead of deriving from ConnectionRequestBase, so
 * it supplies its own log text. TargetDevice is always null, AwaitQueueTask is always false, and
 * PostExecution does nothing.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;
using System;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtUnsupervisedConferenceImActionRequest : IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneImInvokeMode, CdtUnsupervisedConferenceActionResult>
    {
        public InvokeSource InvokeSource { get; }

        public ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtImAction;

        public string MeetingId { get; }

        public ICdtExtensionAppearanceModel Source { get; }

        public CloudDialToneImInvokeMode InvokeMode { get; }

        /// <summary>
        /// Fixed to null, so this type never asks for a specific device.
        /// </summary>
        public AudioDeviceTarget? TargetDevice => null;

        public bool AwaitQueueTask => false;

        public Action<CdtUnsupervisedConferenceActionResult> ExecuteResult { get; set; }

        public CdtUnsupervisedConferenceImActionRequest(string meetingId, CloudDialToneImInvokeMode invokeMode,
            InvokeSource invokeSource)
        {
            MeetingId = meetingId;
            InvokeMode = invokeMode;
            InvokeSource = invokeSource;
        }

        /// <summary>
        /// Logs the meeting id, invoke mode and invoke source; Source is not included.
        /// </summary>
        public string GenerateLog(string identifier)
        {
            return $"ButtonStore Strategy Request. Log Identifier: {identifier}, StrategyType: {StrategyType} MeetingId: {MeetingId}, " +
                $"InvokeMode: {InvokeMode}, InvokeSource: {InvokeSource}.";
        }

        public void PostExecution(CdtUnsupervisedConferenceActionResult result)
        {
        }
    }
}
