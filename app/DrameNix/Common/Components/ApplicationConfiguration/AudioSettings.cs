/*
 * Plain data holder for audio device choices and processing options. Its constructor fills in
 * defaults, and four lookup methods choose among the speaker, handset and right-handset fields.
 * Device names and GUIDs are plain strings; the constructor sets most of them to empty and leaves
 * a few null. The lookups map an AudioDeviceTarget to the matching stored field and throw for any
 * other target, so values come back only for those three targets. Many fields are marked Obsolete
 * but are still initialized and still read by the lookups, so they hold live data.
 */
using System;
using MineTra.Contracts;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class AudioSettings
    {
        /// <summary>
        /// Gives most properties a starting value, so a fresh object is usable before stored data
        /// overwrites it. The properties not listed here are DualHandsetEnabled,
        /// ExtraDeviceEnabled, RingerOutputDevice, RingerOutputDeviceGuid, PbxInputDeviceGuid,
        /// PbxOutputDeviceGuid, PbxSpkVolume and the two IsCloudHub connection flags. These keep
        /// the language defaults of false or null.
        /// </summary>
        public AudioSettings()
        {
            HandsetInputDevice = string.Empty;
            HandsetInputDeviceGuid = string.Empty;
            // All four Wasapi slots, handset and speaker, input and output, start at 0.
            HandsetInputWasapi = 0;
            HandsetOutputDevice = string.Empty;
            HandsetOutputDeviceGuid = string.Empty;
            HandsetRightInputDevice = string.Empty;
            HandsetRightInputDeviceGuid = string.Empty;
            HandsetRightOutputDevice = string.Empty;
            HandsetRightOutputDeviceGuid = string.Empty;
            DefaultToHandset = false;
            CloudHubRightInputOverridden = false;
            CloudHubRightOutputOverridden = false;
            CloudHubLeftInputOverridden = false;
            CloudHubLeftOutputOverridden = false;
            CloudHubMicInputOverridden = false;
            CloudHubMicOutputOverridden = false;
            CloudHubNotificationOverridden = false;
            HandsetOutputWasapi = 0;
            // Echo cancellation and noise suppression start at 1 and auto gain control at 0. They
            // are ints rather than bools, so any other number is stored exactly as given.
            HandsetAcousticEchoCancellation = 1;
            HandsetAutoGainControl = 0;
            HandsetNoiseSuppression = 1;
            SpeakerInputDevice = string.Empty;
            SpeakerInputDeviceGuid = string.Empty;
            DefaultToSpeaker = false;
            SpeakerInputWasapi = 0;
            SpeakerOutputDevice = string.Empty;
            SpeakerOutputDeviceGuid = string.Empty;
            SpeakerOutputWasapi = 0;
            SpeakerAcousticEchoCancellation = 1;
            SpeakerNoiseSuppression = 1;
            // MasterVolume starts at 100 and DefaultFocusVolume at 0; nothing in this class limits
            // either to a range.
            MasterVolume = 100;
            MicrophoneBoost = 0;
            MicrophoneBoostDevice = string.Empty;
            MicrophoneBoostDeviceGuid = string.Empty;
            PbxInputDevice = string.Empty;
            PbxOutputDevice = string.Empty;
            // Unlike MasterVolume, the PBX mic volume is held as text, so "100" is a string that
            // readers must parse. PbxSpkVolume gets no default and stays null.
            PbxMicVolume = "100";
            DefaultPbxDevice = 0;
            DefaultRingDownDevice = 0;
            DefaultIntercomDevice = 0;
            DefaultShoutDownDevice = 0;
            DefaultCloudDialToneDevice = 0;
            DefaultTvAudioDevice = 0;
            DefaultHootDevice = 0;
            // These three device indices start at -1, while the Default*Device indices just above
            // start at 0.
            RingerLogicalDevice = -1;
            IncomingCallDevice = -1;
            IncomingHootDevice = -1;
            MicrophoneNoiseReduction = 1;
            HandsetRightNoiseReduction = 1;
            HandsetLeftNoiseReduction = 1;
            DefaultFocusVolume = 0;
        }

        /// <summary>
        /// Not set by the constructor, so it starts false.
        /// </summary>
        public bool DualHandsetEnabled { set; get; }

        /// <summary>
        /// */ Default Focus Speaker Volume/**
        /// </summary>
        public int DefaultFocusVolume { get; set; }

        /// <summary>
        /// */ Master Volume Speaker/**
        /// </summary>
        public int MasterVolume { get; set; }
        /// <summary>
        /// Obsolete, yet the constructor still sets it to empty and GetInputDeviceName still
        /// returns it, so changing or removing it changes what that method returns.
        /// </summary>
        [Obsolete("Now part of AudioProfile")]
        public string HandsetInputDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public string HandsetRightInputDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public string HandsetOutputDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public string HandsetRightOutputDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public string HandsetInputDeviceGuid { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public string HandsetRightInputDeviceGuid { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public string HandsetOutputDeviceGuid { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public string HandsetRightOutputDeviceGuid { get; set; }
        /// <summary>
        /// Not set by the constructor, so it starts false.
        /// </summary>
        [Obsolete("Now part of AudioProfile")]
        public bool ExtraDeviceEnabled { get; set; }
        public bool DefaultToHandset { get; set; }
        [Obsolete("Replaced by AudioProfile")]
        public bool CloudHubRightInputOverridden { get; set; }
        [Obsolete("Replaced by AudioProfile")]
        public bool CloudHubRightOutputOverridden { get; set; }
        [Obsolete("Replaced by AudioProfile")]
        public bool CloudHubLeftInputOverridden { get; set; }
        [Obsolete("Replaced by AudioProfile")]
        public bool CloudHubLeftOutputOverridden { get; set; }
        [Obsolete("Replaced by AudioProfile")]
        public bool CloudHubMicInputOverridden { get; set; }
        [Obsolete("Replaced by AudioProfile")]
        public bool CloudHubMicOutputOverridden { get; set; }
        [Obsolete("Replaced by AudioProfile")]
        public bool CloudHubNotificationOverridden { get; set; }
        public int HandsetAutoGainControl { get; set; }
        public int HandsetInputWasapi { get; set; }
        public int HandsetOutputWasapi { get; set; }
        public int HandsetAcousticEchoCancellation { get; set; }
        public int HandsetNoiseSuppression { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public string SpeakerInputDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public string SpeakerOutputDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public string SpeakerInputDeviceGuid { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public string SpeakerOutputDeviceGuid { get; set; }
        public bool DefaultToSpeaker { get; set; }

        public int SpeakerInputWasapi { get; set; }
        public int SpeakerOutputWasapi { get; set; }
        public int SpeakerAcousticEchoCancellation { get; set; }
        public int SpeakerNoiseSuppression { get; set; }
        /// <summary>
        /// The ringer device name and GUID have no constructor default and start null, unlike the
        /// handset and speaker device strings, which start empty.
        /// </summary>
        public string RingerOutputDevice { get; set; }
        public string RingerOutputDeviceGuid { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public int RingerLogicalDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public int IncomingCallDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public int IncomingHootDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public int MicrophoneBoost { get; set; }
        public string MicrophoneBoostDevice { get; set; }
        public string MicrophoneBoostDeviceGuid { get; set; }
        public string PbxInputDevice { get; set; }
        public string PbxOutputDevice { get; set; }
        /// <summary>
        /// The PBX device GUIDs are left null, while the PBX device names above them are set to
        /// empty.
        /// </summary>
        public string PbxInputDeviceGuid { get; set; }
        public string PbxOutputDeviceGuid { get; set; }
        public string PbxMicVolume { get; set; }
        public string PbxSpkVolume { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public int DefaultShoutDownDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public int DefaultRingDownDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public int DefaultIntercomDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public int DefaultPbxDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public int DefaultCloudDialToneDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public int DefaultTvAudioDevice { get; set; }
        [Obsolete("Now part of AudioProfile")]
        public int DefaultHootDevice { get; set; }
        public int MicrophoneNoiseReduction { get; set; }
        public int HandsetLeftNoiseReduction { get; set; }
        public int HandsetRightNoiseReduction { get; set; }
        /// <summary>
        /// Both connection flags start false, and nothing in this class sets them.
        /// </summary>
        public bool IsCloudHubLeftCloudSetConnected { get; set; }
        public bool IsCloudHubRightCloudSetConnected { get; set; }

        /// <summary>
        /// Picks the stored input GUID for the target: Speaker gives SpeakerInputDeviceGuid,
        /// Handset gives HandsetInputDeviceGuid, and RightHandset gives
        /// HandsetRightInputDeviceGuid. Any other value throws ArgumentOutOfRangeException, which
        /// carries the parameter name and the value passed. The result may be empty and is not
        /// checked here.
        /// </summary>
        public string GetInputDeviceGuid(AudioDeviceTarget audioDeviceTarget)
        {
            switch (audioDeviceTarget)
            {
                case AudioDeviceTarget.Speaker:
                    return SpeakerInputDeviceGuid;
                case AudioDeviceTarget.Handset:
                    return HandsetInputDeviceGuid;
                case AudioDeviceTarget.RightHandset:
                    return HandsetRightInputDeviceGuid;
                default:
                    throw new ArgumentOutOfRangeException("audioDeviceTarget", audioDeviceTarget, null);
            }
        }

        /// <summary>
        /// Output counterpart of GetInputDeviceGuid, with the same three targets and the same
        /// exception for any other value; for example, Handset returns HandsetOutputDeviceGuid.
        /// </summary>
        public string GetOutputDeviceGuid(AudioDeviceTarget audioDeviceTarget)
        {
            switch (audioDeviceTarget)
            {
                case AudioDeviceTarget.Speaker:
                    return SpeakerOutputDeviceGuid;
                case AudioDeviceTarget.Handset:
                    return HandsetOutputDeviceGuid;
                case AudioDeviceTarget.RightHandset:
                    return HandsetRightOutputDeviceGuid;
                default:
                    throw new ArgumentOutOfRangeException("audioDeviceTarget", audioDeviceTarget, null);
            }
        }

        /// <summary>
        /// Returns the stored device name instead of the GUID for the same three targets. The names
        /// come from Obsolete properties and hold whatever was last loaded or assigned.
        /// </summary>
        public string GetInputDeviceName(AudioDeviceTarget audioDeviceTarget)
        {
            switch (audioDeviceTarget)
            {
                case AudioDeviceTarget.Speaker:
                    return SpeakerInputDevice;
                case AudioDeviceTarget.Handset:
                    return HandsetInputDevice;
                case AudioDeviceTarget.RightHandset:
                    return HandsetRightInputDevice;
                default:
                    throw new ArgumentOutOfRangeException("audioDeviceTarget", audioDeviceTarget, null);
            }
        }

        /// <summary>
        /// Output-name counterpart of GetInputDeviceName; for example, RightHandset returns
        /// HandsetRightOutputDevice, and any unlisted target throws.
        /// </summary>
        public string GetOutputDeviceName(AudioDeviceTarget audioDeviceTarget)
        {
            switch (audioDeviceTarget)
            {
                case AudioDeviceTarget.Speaker:
                    return SpeakerOutputDevice;
                case AudioDeviceTarget.Handset:
                    return HandsetOutputDevice;
                case AudioDeviceTarget.RightHandset:
                    return HandsetRightOutputDevice;
                default:
                    throw new ArgumentOutOfRangeException("audioDeviceTarget", audioDeviceTarget, null);
            }
        }
    }
}
