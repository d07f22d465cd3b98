/*
 * Holds one audio profile: the left and right handset and speaker device names and ids, the ringer
 * and per-call-type default device numbers, microphone boost and three noise reduction levels. A
 * profile is built in one of two ways. It can come from the cached application audio settings, as
 * a new profile named Custom with a fresh Id. It can also come from a stored AudioProfileDTO,
 * whose noise levels are checked on the way in. GetDeviceName, GetDeviceId and
 * GetNoiseReductionLevel pick the setting for an AudioDeviceTarget, ToDto copies the profile back
 * out, and IsDirty compares it with a saved DTO. Only ProfileName and IsCustom raise property
 * change notifications.
 */
using System;
using MineTra.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace DrameNix.Common.Components.Audio
{
    public class AudioProfile : BindableBase, IAudioProfile
    {
        private string _profileName;
        private bool _isCustom;

        [JsonIgnore]
        private AudioProfileDTO _saved;
        
        /// <summary>
        /// Leaves every setting at its default: Id is Guid.Empty, strings are null, numbers are
        /// zero and ExtraDeviceEnabled is false, with no noise level check applied.
        /// </summary>
        public AudioProfile() {}

        /// <summary>
        /// Copies every setting from applicationSettingsCacheService.AudioSettings into a new
        /// profile with a fresh Id, named Custom and flagged custom; AudioSettings is read once per
        /// property, so the service and its AudioSettings must not be null.
        /// </summary>
        public AudioProfile(IApplicationSettingsCacheService applicationSettingsCacheService, bool highMicNoiseSuppressionSupported)
        {
            Id  = Guid.NewGuid();
            ProfileName = "Custom";
            IsCustom = true;
            HandsetInputDevice = applicationSettingsCacheService.AudioSettings.HandsetInputDevice;
            HandsetInputDeviceGuid = applicationSettingsCacheService.AudioSettings.HandsetInputDeviceGuid;
            HandsetOutputDevice = applicationSettingsCacheService.AudioSettings.HandsetOutputDevice;
            HandsetOutputDeviceGuid = applicationSettingsCacheService.AudioSettings.HandsetOutputDeviceGuid;
            HandsetRightInputDevice = applicationSettingsCacheService.AudioSettings.HandsetRightInputDevice;
            HandsetRightInputDeviceGuid = applicationSettingsCacheService.AudioSettings.HandsetRightInputDeviceGuid;
            HandsetRightOutputDevice = applicationSettingsCacheService.AudioSettings.HandsetRightOutputDevice;
            HandsetRightOutputDeviceGuid = applicationSettingsCacheService.AudioSettings.HandsetRightOutputDeviceGuid;
            SpeakerInputDevice = applicationSettingsCacheService.AudioSettings.SpeakerInputDevice;
            SpeakerInputDeviceGuid = applicationSettingsCacheService.AudioSettings.SpeakerInputDeviceGuid;
            SpeakerOutputDevice = applicationSettingsCacheService.AudioSettings.SpeakerOutputDevice;
            SpeakerOutputDeviceGuid = applicationSettingsCacheService.AudioSettings.SpeakerOutputDeviceGuid;
            ExtraDeviceEnabled = applicationSettingsCacheService.AudioSettings.ExtraDeviceEnabled;
            RingerLogicalDevice = applicationSettingsCacheService.AudioSettings.RingerLogicalDevice;

            IncomingCallDevice = applicationSettingsCacheService.AudioSettings.IncomingCallDevice;
            IncomingHootDevice = applicationSettingsCacheService.AudioSettings.IncomingHootDevice;
            MicrophoneBoost = applicationSettingsCacheService.AudioSettings.MicrophoneBoost;

            DefaultShoutDownDevice = applicationSettingsCacheService.AudioSettings.DefaultShoutDownDevice;
            DefaultRingDownDevice = applicationSettingsCacheService.AudioSettings.DefaultRingDownDevice;
            DefaultIntercomDevice = applicationSettingsCacheService.AudioSettings.DefaultIntercomDevice;
            DefaultPbxDevice = applicationSettingsCacheService.AudioSettings.DefaultPbxDevice;
            DefaultCloudDialToneDevice = applicationSettingsCacheService.AudioSettings.DefaultCloudDialToneDevice;
            DefaultTvAudioDevice = applicationSettingsCacheService.AudioSettings.DefaultTvAudioDevice;
            DefaultHootDevice = applicationSettingsCacheService.AudioSettings.DefaultHootDevice;
            // A cached microphone level of HIGH is replaced with the value 1 when
            // highMicNoiseSuppressionSupported is false; any other value, even one outside
            // NoiseReductionLevel, is copied as is. The two handset levels below are copied
            // without any check, unlike in the DTO constructor.
            MicrophoneNoiseReduction = applicationSettingsCacheService.AudioSettings.MicrophoneNoiseReduction == (int)NoiseReductionLevel.HIGH && !highMicNoiseSuppressionSupported? 1:applicationSettingsCacheService.AudioSettings.MicrophoneNoiseReduction;
            HandsetLeftNoiseReduction = applicationSettingsCacheService.AudioSettings.HandsetLeftNoiseReduction;
            HandsetRightNoiseReduction = applicationSettingsCacheService.AudioSettings.HandsetRightNoiseReduction;
        }

        /// <summary>
        /// Rebuilds a profile from a stored DTO, keeping its Id, name and custom flag so the loaded
        /// profile keeps the identity it was saved with; device fields are copied directly and only
        /// the three noise levels are validated.
        /// </summary>
        public AudioProfile(AudioProfileDTO audioProfileDto, bool highMicNoiseSuppressionSupported)
        {
            Id = audioProfileDto.Id;
            ProfileName = audioProfileDto.ProfileName;
            IsCustom = audioProfileDto.IsCustom;
            HandsetInputDevice = audioProfileDto.HandsetInputDevice;
            HandsetInputDeviceGuid = audioProfileDto.HandsetInputDeviceGuid;
            HandsetOutputDevice = audioProfileDto.HandsetOutputDevice;
            HandsetOutputDeviceGuid = audioProfileDto.HandsetOutputDeviceGuid;
            HandsetRightInputDevice = audioProfileDto.HandsetRightInputDevice;
            HandsetRightInputDeviceGuid = audioProfileDto.HandsetRightInputDeviceGuid;
            HandsetRightOutputDevice = audioProfileDto.HandsetRightOutputDevice;
            HandsetRightOutputDeviceGuid = audioProfileDto.HandsetRightOutputDeviceGuid;
            SpeakerInputDevice = audioProfileDto.SpeakerInputDevice;
            SpeakerInputDeviceGuid = audioProfileDto.SpeakerInputDeviceGuid;
            SpeakerOutputDevice = audioProfileDto.SpeakerOutputDevice;
            SpeakerOutputDeviceGuid = audioProfileDto.SpeakerOutputDeviceGuid;
            ExtraDeviceEnabled = audioProfileDto.ExtraDeviceEnabled;
            RingerLogicalDevice = audioProfileDto.RingerLogicalDevice;
            IncomingCallDevice = audioProfileDto.IncomingCallDevice;
            IncomingHootDevice = audioProfileDto.IncomingHootDevice;
            MicrophoneBoost = audioProfileDto.MicrophoneBoost;
            DefaultShoutDownDevice = audioProfileDto.DefaultShoutDownDevice;
            DefaultRingDownDevice = audioProfileDto.DefaultRingDownDevice;
            DefaultIntercomDevice = audioProfileDto.DefaultIntercomDevice;
            DefaultPbxDevice = audioProfileDto.DefaultPbxDevice;
            DefaultCloudDialToneDevice = audioProfileDto.DefaultCloudDialToneDevice;
            DefaultTvAudioDevice = audioProfileDto.DefaultTvAudioDevice;
            DefaultHootDevice = audioProfileDto.DefaultHootDevice;
            
            var micNoise = audioProfileDto.MicrophoneNoiseReduction;
            var handsetLeftNoise = audioProfileDto.HandsetLeftNoiseReduction;
            var handsetRightNoise = audioProfileDto.HandsetRightNoiseReduction;
            
            // Each level is kept only if it is a defined NoiseReductionLevel and passes a HIGH
            // rule, otherwise it becomes 1, so an undefined value such as 99 falls back to 1. The
            // microphone may be HIGH only when highMicNoiseSuppressionSupported is true. The left
            // handset may be HIGH only when the microphone did not end up HIGH, which is why the
            // microphone is assigned first and read back before the left check.
            MicrophoneNoiseReduction = Enum.IsDefined(typeof(NoiseReductionLevel), micNoise) && (micNoise != (int)NoiseReductionLevel.HIGH || highMicNoiseSuppressionSupported) ? audioProfileDto.MicrophoneNoiseReduction : 1;
            HandsetLeftNoiseReduction = Enum.IsDefined(typeof(NoiseReductionLevel), handsetLeftNoise) && (handsetLeftNoise != (int)NoiseReductionLevel.HIGH || this.MicrophoneNoiseReduction != (int)NoiseReductionLevel.HIGH) ? audioProfileDto.HandsetLeftNoiseReduction : 1;
            // The right handset may be HIGH only when neither the microphone nor the left handset
            // ended up HIGH, so a HIGH from the DTO is kept on the first of microphone, left,
            // right that allows it. Example: all three HIGH with support true gives microphone
            // HIGH, left 1 and right 1.
            HandsetRightNoiseReduction = Enum.IsDefined(typeof(NoiseReductionLevel), handsetRightNoise) && 
                                         (handsetRightNoise != (int)NoiseReductionLevel.HIGH
                                         || (MicrophoneNoiseReduction != (int)NoiseReductionLevel.HIGH 
                                             && HandsetLeftNoiseReduction != (int)NoiseReductionLevel.HIGH))?
                                            audioProfileDto.HandsetRightNoiseReduction:1;
        }

        /// <summary>
        /// Plain property with no change notification; within this class only the constructors and
        /// the two ChangeTo methods assign it.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// ProfileName and IsCustom go through SetProperty, which raises PropertyChanged only when
        /// the value actually changes.
        /// </summary>
        public string ProfileName
        {
            get => _profileName;
            set => SetProperty(ref _profileName, value);
        }

        public bool IsCustom
        {
            get => _isCustom;
            set => SetProperty(ref _isCustom, value);
        }

        /// <summary>
        /// Names and ids are separate strings per endpoint; the unprefixed Handset properties
        /// belong to the left handset, as the HandsetLeft cases of GetDeviceName and GetDeviceId
        /// show.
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
        public string SpeakerInputDeviceGuid { get; set; }
        public string SpeakerOutputDeviceGuid { get; set; }
        public string SpeakerOutputDevice { get; set; }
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

        /// <summary>
        /// The three noise levels hold NoiseReductionLevel values as ints; GetNoiseReductionLevel
        /// casts them back without checking, and only the DTO constructor validates them.
        /// </summary>
        public int MicrophoneNoiseReduction { get; set; }
        
        public int HandsetLeftNoiseReduction { get; set; }
        
        public int HandsetRightNoiseReduction { get; set; }
        
        /// <summary>
        /// Maps a target and direction to a stored device name: Speaker to the Speaker properties,
        /// HandsetLeft to the unprefixed Handset properties, HandsetRight to the HandsetRight
        /// properties. Any other target throws a plain Exception, and the result is null when the
        /// property was never set.
        /// </summary>
        public string GetDeviceName(AudioDeviceTarget audioDeviceTarget, bool isInput) 
        {
            switch (audioDeviceTarget)
            {
                case AudioDeviceTarget.Speaker:
                    return isInput ? SpeakerInputDevice : SpeakerOutputDevice;
                case AudioDeviceTarget.HandsetLeft:
                    return isInput ? HandsetInputDevice : HandsetOutputDevice;
                case AudioDeviceTarget.HandsetRight:
                    return isInput ? HandsetRightInputDevice : HandsetRightOutputDevice;
                default:
                    throw new Exception("audio device target is not matched");
            }
        }
        /// <summary>
        /// Same mapping as GetDeviceName but returns the id string stored beside each name, so the
        /// two switches must be kept in step when a target is added.
        /// </summary>
        public string GetDeviceId(AudioDeviceTarget audioDeviceTarget, bool isInput) 
        {
            switch (audioDeviceTarget)
            {
                case AudioDeviceTarget.Speaker:
                    return isInput ? SpeakerInputDeviceGuid : SpeakerOutputDeviceGuid;
                case AudioDeviceTarget.HandsetLeft:
                    return isInput ? HandsetInputDeviceGuid : HandsetOutputDeviceGuid;
                case AudioDeviceTarget.HandsetRight:
                    return isInput ? HandsetRightInputDeviceGuid : HandsetRightOutputDeviceGuid;
                default:
                    throw new Exception("audio device target is not matched");
            }
        }
        /// <summary>
        /// The Speaker target reads MicrophoneNoiseReduction; unlike the two device lookups, an
        /// unmatched target throws ArgumentOutOfRangeException.
        /// </summary>
        public NoiseReductionLevel GetNoiseReductionLevel(AudioDeviceTarget audioDeviceTarget) 
        {
            switch (audioDeviceTarget)
            {
                case AudioDeviceTarget.Speaker:
                    return (NoiseReductionLevel)MicrophoneNoiseReduction;
                case AudioDeviceTarget.HandsetLeft:
                    return (NoiseReductionLevel)HandsetLeftNoiseReduction;
                case AudioDeviceTarget.HandsetRight:
                    return (NoiseReductionLevel)HandsetRightNoiseReduction;
                default:
                    throw new ArgumentOutOfRangeException(nameof(audioDeviceTarget), audioDeviceTarget, null);
            }
        }

        /// <summary>
        /// Makes the current settings a named, non-custom profile by setting the name and drawing a
        /// fresh Id; every device and level setting stays as it is, and the IsCustom and
        /// ProfileName changes notify bindings.
        /// </summary>
        public void ChangeToNewNamedProfile(string name) 
        {
            IsCustom = false;
            ProfileName = name;
            Id=Guid.NewGuid();
        }

        /// <summary>
        /// Counterpart of ChangeToNewNamedProfile: marks the profile custom, resets the name to
        /// Custom and draws a fresh Id, keeping every other setting.
        /// </summary>
        public void ChangeToNewCustomProfile() 
        {
            IsCustom = true;
            ProfileName = "Custom";
            Id=Guid.NewGuid();
        }

        /// <summary>
        /// Delegates the copy to the AudioProfileDTO constructor that takes this profile.
        /// </summary>
        public AudioProfileDTO ToDto()
        {
            return new AudioProfileDTO(this);
        }

        /// <summary>
        /// Returns true when any compared setting differs from saved. A device counts as changed
        /// only when both its id and its name differ. A device that keeps its id but is renamed
        /// does not make the profile dirty, and neither does one that gets a new id under the same
        /// name. Id and IsCustom are not compared. Strings compare ordinally and case-sensitively,
        /// and a null saved throws NullReferenceException.
        /// </summary>
        public bool IsDirty(AudioProfileDTO saved)
        {
            return ProfileName != saved.ProfileName
                   || (HandsetInputDeviceGuid != saved.HandsetInputDeviceGuid && HandsetInputDevice != saved.HandsetInputDevice)
                   || (HandsetOutputDeviceGuid != saved.HandsetOutputDeviceGuid && HandsetOutputDevice != saved.HandsetOutputDevice)
                   || (ExtraDeviceEnabled != saved.ExtraDeviceEnabled)
                   || (HandsetRightInputDeviceGuid != saved.HandsetRightInputDeviceGuid && HandsetRightInputDevice != saved.HandsetRightInputDevice)
                   || (HandsetRightOutputDeviceGuid != saved.HandsetRightOutputDeviceGuid && HandsetRightOutputDevice != saved.HandsetRightOutputDevice)
                   || (SpeakerInputDeviceGuid != saved.SpeakerInputDeviceGuid && SpeakerInputDevice != saved.SpeakerInputDevice)
                   || (SpeakerOutputDeviceGuid != saved.SpeakerOutputDeviceGuid && SpeakerOutputDevice != saved.SpeakerOutputDevice)
                   || RingerLogicalDevice != saved.RingerLogicalDevice
                   || IncomingCallDevice != saved.IncomingCallDevice
                   || IncomingHootDevice != saved.IncomingHootDevice
                   || MicrophoneBoost != saved.MicrophoneBoost
                   || DefaultShoutDownDevice != saved.DefaultShoutDownDevice
                   || DefaultRingDownDevice != saved.DefaultRingDownDevice
                   || DefaultIntercomDevice != saved.DefaultIntercomDevice
                   || DefaultPbxDevice != saved.DefaultPbxDevice
                   || DefaultCloudDialToneDevice != saved.DefaultCloudDialToneDevice
                   || DefaultTvAudioDevice != saved.DefaultTvAudioDevice
                   || DefaultHootDevice != saved.DefaultHootDevice
                   || MicrophoneNoiseReduction != saved.MicrophoneNoiseReduction
                   || HandsetLeftNoiseReduction != saved.HandsetLeftNoiseReduction
                   || HandsetRightNoiseReduction != saved.HandsetRightNoiseReduction;
        }
    }
}
