/*
 * Flat, settable copies of audio profiles that carry data to and from IAudioProfile.
 * AudioProfilesDTO pairs a list of these copies with the id of the selected profile.
 * AudioProfileDTO copies one profile field by field and builds a new AudioProfile back from
 * itself. Each device appears as a name string paired with a Guid kept as a string, and the other
 * settings are plain ints and bools.
 */
using System;
using System.Collections.Generic;

namespace DrameNix.Common.Components.Audio
{
    public class AudioProfilesDTO
    {
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public List<AudioProfileDTO> AudioProfiles { get; set; }
        /// <summary>
        /// Guid.Empty when unset. Nothing here checks that it matches an Id in AudioProfiles.
        /// </summary>
        public Guid SelectedProfileId { get; set; }
    }
    
    public class AudioProfileDTO
    {
        public Guid Id { get; set; }
        public string ProfileName { get; set; }
        public bool IsCustom { get; set; }
        /// <summary>
        /// Each device is stored twice: a name here and the matching Guid string below, and the
        /// copying constructor fills both members of each pair.
        /// </summary>
        public string HandsetInputDevice { get; set; }
        public string HandsetRightInputDevice { get; set; }
        public string HandsetOutputDevice { get; set; }
        public string HandsetRightOutputDevice { get; set; }
        public string HandsetInputDeviceGuid { get; set; }
        public string HandsetRightInputDeviceGuid { get; set; }
        public string HandsetOutputDeviceGuid { get; set; }
        public string HandsetRightOutputDeviceGuid { get; set; }
        public string SpeakerInputDevice { get; set; }
        public string SpeakerOutputDevice { get; set; }
        public string SpeakerInputDeviceGuid { get; set; }
        public string SpeakerOutputDeviceGuid { get; set; }
        public bool ExtraDeviceEnabled { get; set; }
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
        /// Leaves every property at its default, meaning null strings, zeros, false and Guid.Empty,
        /// so the object can be filled through its setters afterwards.
        /// </summary>
        public AudioProfileDTO()
        {
        }

        /// <summary>
        /// Copies every property of the profile one to one, so the profile must not be null. The
        /// values are strings, ints, bools and a Guid, so later changes to the profile do not show
        /// in this copy.
        /// </summary>
        public AudioProfileDTO(IAudioProfile profile)
        {
            Id = profile.Id;
            ProfileName = profile.ProfileName;
            IsCustom = profile.IsCustom;

            HandsetInputDevice = profile.HandsetInputDevice;
            HandsetInputDeviceGuid = profile.HandsetInputDeviceGuid;

            HandsetOutputDevice = profile.HandsetOutputDevice;
            HandsetOutputDeviceGuid = profile.HandsetOutputDeviceGuid;
            
            HandsetRightInputDevice = profile.HandsetRightInputDevice;
            HandsetRightInputDeviceGuid = profile.HandsetRightInputDeviceGuid;

            HandsetRightOutputDevice = profile.HandsetRightOutputDevice;
            HandsetRightOutputDeviceGuid = profile.HandsetRightOutputDeviceGuid;

            SpeakerInputDevice = profile.SpeakerInputDevice;
            SpeakerInputDeviceGuid = profile.SpeakerInputDeviceGuid;
            SpeakerOutputDevice = profile.SpeakerOutputDevice;
            SpeakerOutputDeviceGuid = profile.SpeakerOutputDeviceGuid;
            ExtraDeviceEnabled = profile.ExtraDeviceEnabled;
            RingerLogicalDevice = profile.RingerLogicalDevice;
            IncomingCallDevice = profile.IncomingCallDevice;
            IncomingHootDevice = profile.IncomingHootDevice;
            MicrophoneBoost = profile.MicrophoneBoost;
            DefaultShoutDownDevice = profile.DefaultShoutDownDevice;
            DefaultRingDownDevice = profile.DefaultRingDownDevice;
            DefaultIntercomDevice = profile.DefaultIntercomDevice;
            DefaultPbxDevice = profile.DefaultPbxDevice;
            DefaultCloudDialToneDevice = profile.DefaultCloudDialToneDevice;
            DefaultTvAudioDevice = profile.DefaultTvAudioDevice;
            DefaultHootDevice = profile.DefaultHootDevice;
            MicrophoneNoiseReduction = profile.MicrophoneNoiseReduction;
            HandsetLeftNoiseReduction = profile.HandsetLeftNoiseReduction;
            HandsetRightNoiseReduction = profile.HandsetRightNoiseReduction;
        }

        /// <summary>
        /// Each call creates a new AudioProfile from this object's current values and hands the
        /// flag straight to its constructor.
        /// </summary>
        public IAudioProfile ToAudioProfile(bool highMicNoiseSuppressionSupported)
        {
            return new AudioProfile(this, highMicNoiseSuppressionSupported);
        }
    }
}
