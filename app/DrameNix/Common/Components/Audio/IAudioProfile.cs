/*
 * Describes one stored audio profile. For the handsets and the speaker, each input and output
 * device is kept as a name string plus a separate Guid string. Per-call-kind defaults, incoming
 * devices and noise reduction are kept as ints. GetDeviceName and GetDeviceId read the strings
 * back by AudioDeviceTarget and direction, ToDto produces an AudioProfileDTO, and IsDirty compares
 * the profile with a saved DTO.
 */
using System;
using MineTra.Contracts;

namespace DrameNix.Common.Components.Audio
{
    public interface IAudioProfile
    {
        Guid Id { get; }
        string ProfileName { get; set; }
        bool IsCustom { get; }

        string HandsetInputDevice { get; set; }
        string HandsetRightInputDevice { get; set; }
        string HandsetOutputDevice { get; set; }
        string HandsetRightOutputDevice { get; set; }
        string HandsetInputDeviceGuid { get; set; }
        string HandsetRightInputDeviceGuid { get; set; }
        string HandsetOutputDeviceGuid { get; set; }
        string HandsetRightOutputDeviceGuid { get; set; }
        string SpeakerInputDevice { get; set; }
        string SpeakerOutputDevice { get; set; }
        string SpeakerInputDeviceGuid { get; set; }
        string SpeakerOutputDeviceGuid { get; set; }

        bool ExtraDeviceEnabled { get; set; }

        /// <summary>
        /// These are ints, whereas IAudioDeviceManager uses AudioDeviceTarget, so values must be
        /// converted when moving between the two.
        /// </summary>
        int RingerLogicalDevice { get; set; }
        int IncomingCallDevice { get; set; }
        int IncomingHootDevice { get; set; }

        int MicrophoneBoost { get; set; }
        int DefaultShoutDownDevice { get; set; }
        int DefaultRingDownDevice { get; set; }
        int DefaultIntercomDevice { get; set; }
        int DefaultPbxDevice { get; set; }
        int DefaultCloudDialToneDevice { get; set; }
        int DefaultTvAudioDevice { get; set; }
        int DefaultHootDevice { get; set; }

        /// <summary>
        /// Noise reduction is stored here as ints, while IAudioItem uses NoiseReductionLevel.
        /// GetNoiseReductionLevel returns the enum form for a given target.
        /// </summary>
        int MicrophoneNoiseReduction { get; set; }
        int HandsetLeftNoiseReduction { get; set; }
        int HandsetRightNoiseReduction { get; set; }

        string GetDeviceName(AudioDeviceTarget audioDeviceTarget, bool isInput);
        string GetDeviceId(AudioDeviceTarget audioDeviceTarget, bool isInput);
        NoiseReductionLevel GetNoiseReductionLevel(AudioDeviceTarget audioItemDeviceDestination);
        void ChangeToNewNamedProfile(string name);
        void ChangeToNewCustomProfile();
        AudioProfileDTO ToDto();
        bool IsDirty(AudioProfileDTO saved);
    }
}
