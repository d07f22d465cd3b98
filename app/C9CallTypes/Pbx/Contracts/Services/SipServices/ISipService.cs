// Stands in for the SIP service contract that SipService implements and the call manager, extension service, recording and QoS services call.
using System;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using MineTra.Contracts;

namespace C9CallTypes.Pbx.Contracts.Services.SipServices
{
    /// <summary>
    /// Call control over the standard and Cisco SIP processors, and their events.
    /// </summary>
    public interface ISipService : IDisposable
    {
        /// <summary>
        /// A null deviceTarget means no device was passed. Success comes back as a bool.
        /// </summary>
        bool AcceptIncomingCall(ICallModel callModel, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null);
        /// <summary>
        /// At this level AcceptSharedLine returns an int, while BargeLine and ConnectToCiscoLine
        /// return bool. The Cisco processor returns an int for all three.
        /// </summary>
        int AcceptSharedLine(ICallModel callModel, string connectTo, string localTag, string remoteTag, InvokeSource invokeSource);
        void AttendTransferCall(int fromLine, int toLine);
        /// <summary>
        /// Barge is the only call action here that takes the audio device manager as an argument.
        /// </summary>
        bool BargeLine(ICallModel callModel, string connectTo, string localTag, string remoteTag, IAudioDeviceManager audioDeviceManager, InvokeSource invokeSource);
        void BlindTransferCall(int fromLine, string toNumber);
        void CancelConferenceN(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2);
        void CancelTransfer(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2);
        void ConferenceCall(int lineId, int connectionId);
        /// <summary>
        /// The Cisco connect carries the dialog's local and remote tags. ConnectToLine below needs
        /// only the call model and the two extensions.
        /// </summary>
        bool ConnectToCiscoLine(string fromExtension, string toExtension, string displayName, ICallModel callModel, string localTag, string remoteTag, AudioDeviceTarget deviceTarget, InvokeSource invokeSource);
        bool ConnectToLine(ICallModel callModel, string fromExtension, string toExtension, AudioDeviceTarget deviceTarget, InvokeSource invokeSource);
        void CreateButtonStoreConnection(ICallModel callModel);
        int DivertExtension(string fromExtension, string toExtension);
        /// <summary>
        /// GetPrivacy takes a default value, which is false when left out.
        /// </summary>
        bool GetPrivacy(bool defaultValue = false);
        string GetStats(int connectionId);
        /// <summary>
        /// reason defaults to ReleaseReason.AudioDevice when a caller leaves it out.
        /// </summary>
        void HangUpCall(int line, ICallModel callModel, int conn, InvokeSource invokeSource, ReleaseReason reason = ReleaseReason.AudioDevice);
        void HoldCall(int line, ICallModel callModel, InvokeSource invokeSource);
        /// <summary>
        /// The argument order differs: HoldConference puts fromCloudHub before invokeSource, and
        /// HoldTransfer puts it after.
        /// </summary>
        void HoldConference(int line, ICallModel callModel, bool fromCloudHub, InvokeSource invokeSource);
        void HoldTransfer(int line, ICallModel callModel, InvokeSource invokeSource, bool fromCloudHub);
        void NotifyCiscoTransferDone(string extension, string callId, string localTag);
        void NotifyCiscoTransferTrying(string extension, string newCallId, string newLocalTag, string primaryCallId, string primaryLocalTag, string primaryRemoteTag);
        void ReferTransfer(string callId, string newLocalTag, string localTag);
        void RegisterExtension(string extension, string domain);
        /// <summary>
        /// isErrored defaults to false.
        /// </summary>
        void ReleaseOnCallCleared(ICallModel callModel, bool isErrored = false);
        void ResetDefaultPrivacyFlag();
        /// <summary>
        /// A null device means none was given. ResumeConferenceN below instead requires a device
        /// and takes two call models.
        /// </summary>
        bool ResumeCall(ICallModel callModel, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null);
        bool ResumeConference(ICallModel callModel, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null);
        bool ResumeConferenceN(ICallModel callModel1, ICallModel callModel2, AudioDeviceTarget deviceTarget, InvokeSource invokeSource);
        bool ResumeTransfer(ICallModel callModel, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null);
        void SendTone(int line, int connectionId, string tone);
        void SetMute(bool on, AudioDeviceTarget audioDevice);
        void SetPrivacy(bool on);
        /// <summary>
        /// Setup and TearDown are a pair, separate from Dispose, which IDisposable adds.
        /// </summary>
        void Setup();
        /// <summary>
        /// filePath is passed by ref, so the implementation can write back the path it actually
        /// uses.
        /// </summary>
        void StartRecording(AudioDeviceTarget deviceTarget, ref string filePath);
        void StopPlayTone(int line);
        void StopRecording(AudioDeviceTarget deviceTarget);
        void StopTone(int line);
        void SwitchToLine(int line);
        void TearDown();
        bool ToggleCall(ICallModel callModel, AudioDeviceTarget target, InvokeSource invokeSource);
        void TransferConferenceHoldToHold(ICallModel callModel);
        void UnregisterExtension(string extension);
        /// <summary>
        /// The processor's UpdateAudioSettings takes these same three values plus applyConfig,
        /// which defaults to true.
        /// </summary>
        void UpdateAudioSettings(int aec, int noiseSuppression, int agc);
        /// <summary>
        /// This takes a device. The processor exposes UpdatePlaybackVolume, UpdatePlaybackVolume2
        /// and UpdatePlaybackVolume3, none of which takes a device.
        /// </summary>
        void UpdatePlaybackVolumeForDevice(AudioDeviceTarget device, int volume);

        /// <summary>
        /// CallCleared carries three strings, where most of the call events below carry an
        /// ISipCallInfo.
        /// </summary>
        event Action<string, string, string> CallCleared;
        event Action<ISipCallInfo> CallCompletedElsewhere;
        event Action<ISipCallInfo> CallEstablished;
        event Action<ISipCallInfo> CallHeld;
        event Action<string, string, string> CfwdExtensionLineUpdate;
        event Action<string> ExtensionRegistered;
        event Action<string> ExtensionRegistrationFailed;
        event Action<int, string> FailedDivert;
        event Action FailedRefer;
        event Action<string, string> HoldRetrieveRefer;
        event Action<ISipCallInfo> IncomingCall;
        event Action<string, bool, int> MessageWaiting;
        event Action<string, bool, int> MessageWaitingLineNo;
        /// <summary>
        /// OnAutoHold and ReleaseActiveCall both carry a device and a ReleaseReason.
        /// </summary>
        event Action<AudioDeviceTarget, ReleaseReason> OnAutoHold;
        /// <summary>
        /// OutgoingFailed carries a string and an int, not a call info.
        /// </summary>
        event Action<string, int> OutgoingFailed;
        event Action<ISipCallInfo> OutgoingTrying;
        event Action<bool> PrivacyRefer;
        event Action<ISipCallUpdateInfo> ProcessUpdateMessage;
        event Action<AudioDeviceTarget, ReleaseReason> ReleaseActiveCall;
        event Action<ISipCallNotifyInfo> SharedLineActive;
        event Action<ISipCallNotifyInfo, ISipCallNotifyInfo> SharedLineEnded;
        event Action<ISipCallNotifyInfo> SharedLineHeld;
        event Action<ISipCallInfo> TransferFailed;
    }
}
