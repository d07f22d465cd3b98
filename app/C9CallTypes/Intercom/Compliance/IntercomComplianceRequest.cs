/*
 * Carries everything needed to evaluate one intercom compliance event. This includes the call
 * identifiers, the user, the previous and current intercom states or a single state, socket
 * snapshots, the request reason, and the services and listener the call records use to log,
 * timestamp and notify. Of the three constructors, only the one taking both previous and current
 * state resolves the active audio device. It replaces a None or Default device with the intercom
 * default device, or with LeftHandset when that too is None or Default.
 */
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Compliance;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using C9StateMachine;

namespace C9CallTypes.Intercom.Compliance
{
	public class IntercomComplianceRequest : ComplianceRequestBase<IntercomState>
	{
		public IntercomComplianceRequest(string c9ReferenceNumber, string vcId, string vcInstId, string usId, string version, bool opusVad, bool isRecorded, string userName, string buttonLabel,
			SocketObject previousSocketObject, SocketObject currentSocketObject, IntercomState previousState, IntercomState currentState,
			ComplianceRequestReason requestReason, IGatewayService gatewayService, ILogService logService, IRefreshLoginService refreshLoginService, ICallComplianceListener listener, IAudioDeviceManager audioDeviceManager)
			: base(c9ReferenceNumber, vcId, vcInstId, usId, version, opusVad, isRecorded, userName, buttonLabel, previousSocketObject, currentSocketObject, previousState, currentState, requestReason, gatewayService, logService, refreshLoginService, listener)
		{
			// Example: the base leaves Default and the manager's intercom default is None, so the
			// device becomes LeftHandset. If the manager's default were a real device, that device
			// would be used instead.
			if (SelfActiveAudioDevice == AudioDeviceTarget.None || SelfActiveAudioDevice == AudioDeviceTarget.Default)
			{
				SelfActiveAudioDevice = audioDeviceManager.IntercomDefaultDevice == AudioDeviceTarget.None ||
				                        audioDeviceManager.IntercomDefaultDevice == AudioDeviceTarget.Default
					? AudioDeviceTarget.LeftHandset
					: audioDeviceManager.IntercomDefaultDevice;
			}
		}

		/// <summary>
		/// Single-state form that also supplies the recording file name and channelized flag; it
		/// takes no audio device manager, so the device stays as the base constructor set it.
		/// </summary>
		public IntercomComplianceRequest(string c9ReferenceNumber, string vcId, string vcInstId, string usId, string version, bool opusVad, bool isRecorded, string userName, string buttonLabel, SocketObject lastSocketObject, IntercomState state, string recordingFileName, bool isChannelized, ComplianceRequestReason requestReason, IGatewayService gatewayService, ILogService logService, IRefreshLoginService refreshLoginService, ICallComplianceListener listener)
			: base(c9ReferenceNumber, vcId, vcInstId, usId, version, opusVad, isRecorded, userName, buttonLabel, lastSocketObject, state, recordingFileName, isChannelized, requestReason, gatewayService, logService, refreshLoginService, listener)
		{
		}

		/// <summary>
		/// Single-state form without recording details; it also leaves the audio device unresolved.
		/// </summary>
		public IntercomComplianceRequest(string c9ReferenceNumber, string vcId, string vcInstId, string usId, string version, bool opusVad, bool isRecorded, string userName, string buttonLabel, SocketObject lastSocketObject, IntercomState state, ComplianceRequestReason requestReason, IGatewayService gatewayService, ILogService logService, IRefreshLoginService refreshLoginService, ICallComplianceListener listener)
			: base(c9ReferenceNumber, vcId, vcInstId, usId, version, opusVad, isRecorded, userName, buttonLabel, lastSocketObject, state, requestReason, gatewayService, logService, refreshLoginService, listener)
		{
		}
	}
}
