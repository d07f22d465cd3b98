// Stands in for the standard SIP processor contract that AbToPhoneStandardProcessor implements.
using System;
using MineTra.Contracts;

namespace C9CallTypes.Pbx.Contracts.Services.SipServices.Standard
{
    /// <summary>
    /// Processor for standard SIP lines. Every call action addresses the engine by line and
    /// connection ids.
    /// </summary>
    public interface IStandardSipProcessor : IAbtoPhoneCallback, IDisposable
    {
        /// <summary>
        /// audioDevice defaults to None.
        /// </summary>
        void AcceptIncomingCall(int line, AudioDeviceTarget audioDevice = AudioDeviceTarget.None);
        void AttendTransferCall(int fromLine, int toLine);
        void BlindTransferCall(int fromLine, string toNumber);
        /// <summary>
        /// ConnectToLine and DivertExtension return an int. Every other action here returns
        /// nothing.
        /// </summary>
        int ConnectToLine(string fromExtension, string toExtension, string displayName, AudioDeviceTarget audioDevice);
        int DivertExtension(string fromExtension, string toExtension);
        /// <summary>
        /// A hang-up needs both the line and the connection id, while hold and transfer take only
        /// the line.
        /// </summary>
        void HangUpCall(int line, int conn);
        void HoldCall(int line);
        void HoldConference(int line);
        void HoldRetrieveCurrentCall(string extension);
        void HoldTransfer(int line);
        void RegisterExtension(string extension, string domain);
        /// <summary>
        /// ResumeCall, ResumeTransfer and ToggleDevice each take the previous and the new device,
        /// and both default to None.
        /// </summary>
        void ResumeCall(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None);
        void ResumeTransfer(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None);
        void SendTone(int line, int connectionId, string tone);
        /// <summary>
        /// It sets which line counts as current for an extension.
        /// </summary>
        void SetCurrentLine(string extension, int line);
        void SetMute(bool on, AudioDeviceTarget audioDevice = AudioDeviceTarget.None);
        /// <summary>
        /// filePath is passed by ref, so the implementation can write back the path it uses.
        /// </summary>
        void StartRecording(AudioDeviceTarget deviceTarget, ref string filePath);
        void StopPlayTone(int line);
        void StopRecording(AudioDeviceTarget deviceTarget);
        void StopTone(int line);
        void SwitchToLine(int line);
        void ToggleDevice(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None);
        void UnregisterExtension(string extension);
        /// <summary>
        /// applyConfig defaults to true.
        /// </summary>
        void UpdateAudioSettings(int aec, int ns, int agc, bool applyConfig = true);
        /// <summary>
        /// The three playback setters and the record setter each take a single int volume and no
        /// device.
        /// </summary>
        void UpdatePlaybackVolume(int volume);
        void UpdatePlaybackVolume2(int volume);
        void UpdatePlaybackVolume3(int volume);
        void UpdateRecordVolume(int volume);
    }
}
