/*
 * Flat data holders for audio profiles: AudioProfilesDTO pairs a list of AudioProfileDTO with the
 * Id of the selected one, and each AudioProfileDTO can be filled field by field from an
 * IAudioProfile. Device choices are kept twice, as display names and as Guid strings, with the
 * left and right handset sides stored apart. Logical device choices, microphone boost and noise
 * reduction levels are plain ints.
 */
using System;
using System.Collections.Generic;

namespace DrameNix.Common.Components.Audio
{
    public class AudioProfilesDTO
    {
        /// <summary>
        /// Nothing here creates this list or ties SelectedProfileId to one of its entries, so
        /// readers must allow for a null list or an Id that matches no profile.
        /// </summary>
        public List<AudioProfileDTO> AudioProfiles { get; set; }
        public Guid SelectedProfileId { get; set; }
    }

    public class AudioProfileDTO
    {
        public Guid Id { get; set; }
        public string ProfileName { get; set; }

        public bool IsCustom { get; set; }

        #region Handset
        /// <summary>
        /// Each handset device is held as a name plus a matching ...Guid string further down; the
        /// Guid values stay strings and are never parsed in this class.
        /// </summary>
        public string  HandsetInputDevice { get; set; }
        public string  HandsetRightInputDevice { get; set; }

        public string  HandsetOutputDevice { get; set; }
        public string  HandsetRightOutputDevice { get; set; }
        public string  HandsetInputDeviceGuid { get; set; }
        public string  HandsetRightInputDeviceGuid { get; set; }
        public string  HandsetOutputDeviceGuid { get; set; }
        public string  HandsetRightOutputDeviceGuid { get; set; }
        #endregion
        public string  SpeakerInputDevice { get; set; }
        public string  SpeakerOutputDevice { get; set; }
        public string  SpeakerInputDeviceGuid { get; set; }
        public string  SpeakerOutputDeviceGuid { get; set; }
        public bool ExtraDeviceEnabled { get; set; }
        /// <summary>
        /// The integer settings from here on have no range checks; whatever the source profile
        /// holds is copied as is.
        /// </summary>
        public int RingerLogicalDevice { get; set; }
        public int IncomingCallDevice { get; set; }
        public int IncomingHootDevice { get; set; }
        public int MicrophoneBoost { get; set; }
        public int DefaultShoutDownDevice { get; set; }
        public int DefaultRingDownDevice { get; set; }
        public int DefaultIntercomDevice { get; set; }
        public int DefaultPbxDevice { get; set; }
        public int DefaultCloudDialToneDevice { get; set; }
        public int DefaultTvAudioDevice { get; set; }
        public int DefaultHootDevice { get; set; }

        public int MicrophoneNoiseReduction { get; set; }

        public int HandsetLeftNoiseReduction { get; set; }

        public int HandsetRightNoiseReduction { get; set; }

        /// <summary>
        /// Leaves every string null, every int 0, every bool false and Id as Guid.Empty, for object
        /// initializers or deserializers that need a parameterless constructor.
        /// </summary>
        public AudioProfileDTO()
        {
        }

        /// <summary>
        /// Copies all 30 properties from profile without a null check, so passing null throws
        /// NullReferenceException on the first read.
        /// </summary>
        public AudioProfileDTO(IAudioProfile profile)
        {
            this.Id = profile.Id;
            this.ProfileName = profile.ProfileName;
            this.IsCustom = profile.IsCustom;
            this.HandsetInputDevice = profile.HandsetInputDevice;
            this.HandsetInputDeviceGuid = profile.HandsetInputDeviceGuid;
            this.HandsetOutputDevice = profile.HandsetOutputDevice;
            this.HandsetOutputDeviceGuid = profile.HandsetOutputDeviceGuid;
            this.HandsetRightInputDevice = profile.HandsetRightInputDevice;
            this.HandsetRightInputDeviceGuid = profile.HandsetRightInputDeviceGuid;
            this.HandsetRightOutputDevice = profile.HandsetRightOutputDevice;
            this.HandsetRightOutputDeviceGuid = profile.HandsetRightOutputDeviceGuid;
            this.SpeakerInputDevice = profile.SpeakerInputDevice;
            this.SpeakerInputDeviceGuid = profile.SpeakerInputDeviceGuid;
            this.SpeakerOutputDevice = profile.SpeakerOutputDevice;
            this.SpeakerOutputDeviceGuid = profile.SpeakerOutputDeviceGuid;
            this.ExtraDeviceEnabled = profile.ExtraDeviceEnabled;
            this.RingerLogicalDevice = profile.RingerLogicalDevice;
            this.IncomingCallDevice = profile.IncomingCallDevice;
            this.IncomingHootDevice = profile.IncomingHootDevice;
            this.MicrophoneBoost = profile.MicrophoneBoost;
            this.DefaultShoutDownDevice = profile.DefaultShoutDownDevice;
            this.DefaultRingDownDevice = profile.DefaultRingDownDevice;
            this.DefaultIntercomDevice = profile.DefaultIntercomDevice;
            this.DefaultPbxDevice = profile.DefaultPbxDevice;
            this.DefaultCloudDialToneDevice = profile.DefaultCloudDialToneDevice;
            this.DefaultTvAudioDevice = profile.DefaultTvAudioDevice;
            this.DefaultHootDevice = profile.DefaultHootDevice;
            this.MicrophoneNoiseReduction = profile.MicrophoneNoiseReduction;
            this.HandsetLeftNoiseReduction = profile.HandsetLeftNoiseReduction;
            this.HandsetRightNoiseReduction = profile.HandsetRightNoiseReduction;
        }
    }
}
