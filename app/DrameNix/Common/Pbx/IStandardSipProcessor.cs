/*
 * Call-control contract over one engine instance. Extensions are registered by name and domain,
 * and calls are placed, answered, held, resumed, transferred and conferenced by line and
 * connection ids. Audio routing is chosen per call through AudioDeviceTarget values. Because it
 * inherits the IAbtoPhoneCallback events, the same object both drives calls and reports their
 * outcome.
 */
using DrameNix.Contracts;
using MineTra.Contracts;
using System;

namespace DrameNix.Common.Pbx
{
    public interface IStandardSipProcessor : IAbtoPhoneCallback, IDisposable
    {
        CAbtoPhoneClass AtpInstance { get; }

        void ResetInstance();

        void RegisterExtension(string extension, string domain);

        void UnregisterExtension(string extension);

        /// <summary>
        /// Returns an int, while most of the other call-control methods here return nothing.
        /// </summary>
        int ConnectToLine(string fromExtension, string toExtension, string displayName, AudioDeviceTarget audioDevice);      

        int DivertExtension(string fromExtension, string toExtension);

        void SwitchToLine(int line);

        void SetCurrentLine(string extension, int line);

        void HoldRetrieveCurrentCall(string extension);

        void AcceptIncomingCall(int line, AudioDeviceTarget audioDevice);

        void HoldCall(int line);

        void ResumeCall(int line, int conn, AudioDeviceTarget preAudioDevice, AudioDeviceTarget audioDevice);  

        void HangUpCall(int line);
        /// <summary>
        /// The overloads hang up by line alone, or by line plus one connection on it.
        /// </summary>
        void HangUpCall(int line, int conn);

        void SendTone(int line, int connectionId, string tone);
        void StopTone(int line);

        void StopPlayTone(int line);

        /// <summary>
        /// The path is passed by ref, so the caller's variable must be assigned first and may be
        /// changed by the call.
        /// </summary>
        void StartRecording(AudioDeviceTarget deviceTarget, ref string filePath);
        void StopRecording(AudioDeviceTarget deviceTarget);

        void UpdateRecordVolume(int volume);

        void UpdatePlaybackVolume(int volume);

        void UpdatePlaybackVolume2(int volume);

        void UpdatePlaybackVolume3(int volume);

        /// <summary>
        /// SetConnectionMixer, ResumeCall, ResumeTransfer, ResumeConference and ToggleDevice all
        /// take the previous device target and then the new one; both share one type, so swapping
        /// them still compiles.
        /// </summary>
        void SetConnectionMixer(int conn, AudioDeviceTarget previousDeviceTarget, AudioDeviceTarget deviceTarget);
        /// <summary>
        /// Three int audio settings, plus a bool named applyConfig.
        /// </summary>
        void UpdateAudioSettings(int aec, int noiseSuppression, int agc, bool applyConfig);

        void SetMute(bool on, AudioDeviceTarget audioDevice);

        void ConferenceCall(int lineId, int connectionId);

        void HoldTransfer(int line);

        void ResumeTransfer(int line, int conn, AudioDeviceTarget preAudioDevice, AudioDeviceTarget audioDevice);

        void AttendTransferCallCancel(string fromExtension, int line);

        void AttendTransferCall(int fromLine, int toLine);

        void BlindTransferCall(int fromLine, string toNumber);

        void HoldConference(int line);

        void ResumeConference(int line, int conn, AudioDeviceTarget preAudioDevice, AudioDeviceTarget audioDevice);

        void ToggleDevice(int line, int conn, AudioDeviceTarget preAudioDevice, AudioDeviceTarget audioDevice);
    }
}
