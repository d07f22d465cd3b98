/*
 * Declares the audio engine contract: listing devices, reading and setting volume, gain, mute, pan
 * and equalizer, playing clips, tones, files and history, configuring recording, and monitoring
 * levels. Devices are addressed three ways, by WebRtcEngineDevice, by AudioDeviceTarget or by a
 * plain int. Three events report an IMediaReportAck, a bare error signal, and a tone end carrying
 * a string. The interface is IDisposable.
 */
using MineTra.Contracts;
using System;
using System.Collections.Generic;

namespace DrameNix.Common.Components.Gateway
{
    public interface IAudioControl : IDisposable
    {
        int GetChannelVolume(ButtonArr buttonArr);
        IEnumerable<string> GetInputAudioDeviceNames();
        IEnumerable<string> GetOutputAudioDeviceNames();
        IEnumerable<WindowsAudioDevice> GetInputAudioDevices();
        IEnumerable<WindowsAudioDevice> GetOutputAudioDevices();
        void PlayAudioClip(WebRtcEngineDevice device);
        void SetOutputEqFilterGain(int filterEq, AudioDeviceTarget device);
        void SetAudioDevices(AudioDeviceTarget device, string[] parameters);
        void ConfigureRecording(bool recordingEnabled, string recordingPath, bool isStereo);
        void SetMicVolume(WebRtcEngineDevice device, int level);
        int SetSpeakerVolume(WebRtcEngineDevice device, int level, bool userHardwareVolume = false);
        int GetSpeakerVolume(WebRtcEngineDevice device, bool userHardwareVolume = false);
        int GetMicVolume(WebRtcEngineDevice device);
        int SetExtraMicGain(bool enable, int boost, WebRtcEngineDevice device);
        int SetSystemMicInputMute(bool mute, WebRtcEngineDevice device);
        /// <summary>
        /// This is the only level getter with no device argument; its overload and
        /// GetAudioOutputLevel take a WebRtcEngineDevice.
        /// </summary>
        int GetAudioInputLevel();
        int GetAudioInputLevel(WebRtcEngineDevice device);
        int GetAudioOutputLevel(WebRtcEngineDevice device);
        void StartLocalMonitoring();
        event Action<IMediaReportAck> ReportUpdated;
        void StartStopReportAudioLevel(bool start, AudioDeviceTarget device);
        /// <summary>
        /// Here, in PlayTone and in SetCheckDistortion, the device is a bare int rather than one of
        /// the two device types.
        /// </summary>
        void MoveToHandset(string c9RefNum, int device);
        int SetOutputVolumePan(string c9RefNum, float left, float right);
        /// <summary>
        /// Returns sbyte[], signed bytes, so code expecting byte[] needs a conversion.
        /// </summary>
        sbyte[] PlayAudioHistory(PlayAudioHistoryFunc playMode, int timeInSeconds);
        int PlayFileAsMicrophone(bool start, AudioDeviceTarget device, string filename, bool loop, bool mix, float vol);
        int PlayFileLocally(AudioDeviceTarget device, string filename, bool loop, float vol, bool callback = false);
        /// <summary>
        /// Takes an int named handler, matching the int returned by PlayFileLocally.
        /// </summary>
        int StopPlayFileLocally(int handler);
        int PlayTone(int freq, int levelq15, int duration, int direction, int device);
        void SetCheckDistortion(int filterType, int fc, int gain, int q, int device);
        event Action WebRtcError;
        event Action<string> ToneEnded;
        void StopShoutdownLocalMonitoring();
        void StopRingdownLocalMonitoring();
        bool CheckExclusiveModeSuccess(bool isPlayback, AudioDeviceTarget device);
    }
}
