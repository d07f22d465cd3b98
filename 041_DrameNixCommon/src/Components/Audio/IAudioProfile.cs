/*
 * Describes one saved audio setup. For each handset side and the speaker it keeps a device name
 * and a GUID string per direction, plus integer default-device choices, microphone boost and
 * noise-reduction settings. GetDeviceName and GetDeviceId read those by AudioDeviceTarget and
 * direction. ToDto turns the profile into an AudioProfileDTO, and IsDirty takes a saved DTO, so
 * change checks work on the DTO form.
 */
using MineTra.Contracts;
using System;

namespace DrameNix.Common.Components.Audio
{
    public interface IAudioProfile
    {
        Guid Id { get; }

        #region Audio Device Profile Settings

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

        /// <summary>
        /// The speaker has one input and one output, with no right-hand pair as the handset has.
        /// </summary>
        string SpeakerInputDevice { get; set; }

        string SpeakerOutputDevice { get; set; }

        string SpeakerInputDeviceGuid { get; set; }

        string SpeakerOutputDeviceGuid { get; set; }

        bool ExtraDeviceEnabled { get; set; }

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
        /// The three noise-reduction settings are stored as ints, while GetNoiseReductionLevel
        /// returns the NoiseReductionLevel enum for a target.
        /// </summary>
        int MicrophoneNoiseReduction { get; set; }
        int HandsetLeftNoiseReduction { get; set; }
        int HandsetRightNoiseReduction { get; set; }

        #endregion

        string GetDeviceName(AudioDeviceTarget audioDeviceTarget, bool isInput);
        string GetDeviceId(AudioDeviceTarget audioDeviceTarget, bool isInput);
        NoiseReductionLevel GetNoiseReductionLevel(AudioDeviceTarget audioItemDeviceDestination);
        void ChangeToNewNamedProfile(string name);
        void ChangeToNewCustomProfile();
        AudioProfileDTO ToDto();
        bool IsDirty(AudioProfileDTO saved);
    }
}
