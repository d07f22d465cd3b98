/*
 * Compliance request for dynamic intercom calls that adds only an outgoing flag to
 * IntercomComplianceRequest. Each of the three constructors passes all its other arguments
 * straight to a matching base constructor and then stores the flag. The constructors differ in
 * what state they carry: a previous and current socket object and state with an audio device
 * manager, or a single last socket object and state, with or without a recording file name and
 * channelized flag.
 */
using C9CallTypes.Intercom.Compliance;
using C9Logging.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Compliance;
using C9StateMachine;

namespace C9CallTypes.Intercom.Compliance
{
    public class DynamicIntercomComplianceRequest : IntercomComplianceRequest
    {
        /// <summary>
        /// The setter is public, so the flag can also change after construction.
        /// </summary>
        public bool IsOutGoing { get; set; }

        /// <summary>
        /// Takes the previous and current socket objects and states as a pair, and is the only
        /// constructor here that also takes an audio device manager.
        /// </summary>
        public DynamicIntercomComplianceRequest(string c9ReferenceNumber, string vcId, string vcInstId, string usId, string version, bool opusVad, bool isRecorded, string userName, string buttonLabel, SocketObject previousSocketObject, SocketObject currentSocketObject, IntercomState previousState, IntercomState currentState, bool isOutgoing, ComplianceRequestReason requestReason, IGatewayService gatewayService, ILogService logService, IRefreshLoginService refreshLoginService, ICallComplianceListener listener, IAudioDeviceManager audioDeviceManager)
            : base(c9ReferenceNumber, vcId, vcInstId, usId, version, opusVad, isRecorded, userName, buttonLabel, previousSocketObject, currentSocketObject, previousState, currentState, requestReason, gatewayService, logService, refreshLoginService, listener, audioDeviceManager)
        {
            IsOutGoing = isOutgoing;
        }

        /// <summary>
        /// Takes one last socket object and state, plus the recording file name and whether
        /// recording is channelized, both forwarded to the base.
        /// </summary>
        public DynamicIntercomComplianceRequest(string c9ReferenceNumber, string vcId, string vcInstId, string usId, string version, bool opusVad, bool isRecorded, string userName, string buttonLabel, SocketObject lastSocketObject, IntercomState state, bool isOutgoing, string recordingFileName, bool isChannelized, ComplianceRequestReason requestReason, IGatewayService gatewayService, ILogService logService, IRefreshLoginService refreshLoginService, ICallComplianceListener listener)
            : base(c9ReferenceNumber, vcId, vcInstId, usId, version, opusVad, isRecorded, userName, buttonLabel, lastSocketObject, state, recordingFileName, isChannelized, requestReason, gatewayService, logService, refreshLoginService, listener)
        {
            IsOutGoing = isOutgoing;
        }

        /// <summary>
        /// Same as the single-state constructor, but without a recording file name or channelized
        /// flag.
        /// </summary>
        public DynamicIntercomComplianceRequest(string c9ReferenceNumber, string vcId, string vcInstId, string usId, string version, bool opusVad, bool isRecorded, string userName, string buttonLabel, SocketObject lastSocketObject, IntercomState state, bool isOutgoing, ComplianceRequestReason requestReason, IGatewayService gatewayService, ILogService logService, IRefreshLoginService refreshLoginService, ICallComplianceListener listener)
            : base(c9ReferenceNumber, vcId, vcInstId, usId, version, opusVad, isRecorded, userName, buttonLabel, lastSocketObject, state, requestReason, gatewayService, logService, refreshLoginService, listener)
        {
            IsOutGoing = isOutgoing;
        }
    }
}
