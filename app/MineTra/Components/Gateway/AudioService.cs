/*
 * Builds one option array of "key=value" strings per audio role and passes it to the audio control
 * for that role. The roles are the speaker (shoutdown) role, the left handset and the optional
 * right handset. Each Refresh method reads the selected audio profile, cached user preferences and
 * application settings, and writes slots indexed by MyGlobalConst with numeric keys from
 * GatewayOptionKey. It then calls SetAudioDevices for its target and AfterDeviceAssignments for
 * unmute and EQ. The arrays are fields that persist between refreshes; the public device and GUID
 * getters read them back by stripping the key prefix, so they return empty until the matching
 * Refresh has run.
 */
using MineTra.Components.NativeAppBridge;
using MineTra.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using System;

namespace MineTra.Components.Gateway
{
    public class AudioService : IAudioService
    {
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IAudioControl _audioControl;
        private readonly IDeviceExclusivityService _deviceExclusivityService;
        /// <summary>
        /// Every audio-control call in this class goes through this field: device arrays, mic gain,
        /// mute, EQ and the exclusive-mode check.
        /// </summary>
        private readonly IAudioControl _audioControlService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IVdiModeService _vdiModeService;
        /// <summary>
        /// SelectedAudioProfile is read fresh on each refresh and in IsGuidMappingIncomplete, never
        /// cached here, so a profile switch takes effect on the next call.
        /// </summary>
        private readonly IAudioProfileStore _audioProfileStore;
        
        /// <summary>
        /// Each array has 46 entries so the highest slot, AEC_GENERATION = 45, fits. Slots that no
        /// refresh writes stay null. Written slots keep their last value until overwritten, so
        /// state carries from one refresh to the next.
        /// </summary>
        private readonly string[] _gatewayAudioOptionShoutDown = new string[46];
        private readonly string[] _gatewayAudioOptionLeft = new string[46];
        private readonly string[] _gatewayAudioOptionRight = new string[46];
        
        /// <summary>
        /// Subscribes OnSoMessage to the gateway's SoMessage event but does not keep gatewayService
        /// itself. The event subscription keeps this instance reachable from the gateway for as
        /// long as the gateway lives.
        /// </summary>
        public AudioService(IAudioControl audioControlService, IUserPreferenceCacheService userPreferenceCacheService, 
            IApplicationSettingsCacheService applicationSettingsCacheService, IGatewayService gatewayService, IAudioControl audioControl, IDeviceExclusivityService deviceExclusivityService,
            IVdiModeService vdiModeService, IAudioProfileStore audioProfileStore)
        {
            _audioControlService = audioControlService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _audioControl = audioControl;
            _deviceExclusivityService = deviceExclusivityService;
            gatewayService.SoMessage += OnSoMessage;
            _vdiModeService = vdiModeService;
            _audioProfileStore = audioProfileStore;
        }

        /// <summary>
        /// Any SoMessage marks the service initialized, whatever its payload; nothing in this class
        /// resets the flag afterwards.
        /// </summary>
        private void OnSoMessage(string socketObject)
        {
            IsInitialized = true;
        }

        /// <summary>
        /// True if all audio driver GUIDs of the selected audio profile are missing
        /// </summary>
        public bool IsGuidMappingIncomplete => string.IsNullOrWhiteSpace(_audioProfileStore.SelectedAudioProfile?.SpeakerInputDeviceGuid) && string.IsNullOrWhiteSpace(_audioProfileStore.SelectedAudioProfile?.SpeakerOutputDeviceGuid)
            && string.IsNullOrWhiteSpace(_audioProfileStore.SelectedAudioProfile?.HandsetInputDeviceGuid) && string.IsNullOrWhiteSpace(_audioProfileStore.SelectedAudioProfile?.HandsetOutputDeviceGuid);

        public bool IsDeviceNameDuplicated { get; private set; }

        /// <summary>
        /// PDMG may be initializing based on the "so" message received from the gateway.
        /// This flag is set when the set message is receive.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Reads the left-handset input name back from slot 0. The slot holds "1=&lt;name&gt;"
        /// because GatewayOptionKey.INDEV is 1, so Remove(0, 2) drops the key and the '='; for
        /// example "1=Mic A" yields "Mic A". A null slot, before RefreshDeviceLeft has run, yields
        /// an empty string.
        /// </summary>
        public string RingdownInput
        {
            get
            {
                return string.IsNullOrEmpty(_gatewayAudioOptionLeft[MyGlobalConst.INDEV_INDEX]) ? string.Empty : _gatewayAudioOptionLeft[MyGlobalConst.INDEV_INDEX].Remove(0, 2);
            }
        }

        /// <summary>
        /// Slot 33 starts with "3=" (INDEV_GUID). A null GUID in the profile still produces the
        /// non-empty entry "3=", which this getter turns into an empty string after the removal.
        /// </summary>
        public string RingdownInputGuid
        {
            get
            {
                return string.IsNullOrEmpty(_gatewayAudioOptionLeft[MyGlobalConst.INDEV_GUID_INDEX]) ? string.Empty : _gatewayAudioOptionLeft[MyGlobalConst.INDEV_GUID_INDEX].Remove(0, 2);
            }
        }

        public string RingdownOutput
        {
            get
            {
                // Same stripping for slot 1, whose entry starts with "2=" because OUTDEV is 2.
                return string.IsNullOrEmpty(_gatewayAudioOptionLeft[MyGlobalConst.OUTDEV_INDEX]) ? string.Empty : _gatewayAudioOptionLeft[MyGlobalConst.OUTDEV_INDEX].Remove(0, 2);
            }
        }

        public string RingdownOutputGuid
        {
            get
            {
                return string.IsNullOrEmpty(_gatewayAudioOptionLeft[MyGlobalConst.OUTDEV_GUID_INDEX]) ? string.Empty : _gatewayAudioOptionLeft[MyGlobalConst.OUTDEV_GUID_INDEX].Remove(0, 2);
            }
        }

        /// <summary>
        /// The right-handset getters read the array that RefreshDeviceRight fills only when
        /// ExtraDeviceEnabled is true. Otherwise they return empty, or whatever an earlier refresh
        /// wrote while the extra device was enabled.
        /// </summary>
        public string RightHandsetInput
        {
            get
            {
                return string.IsNullOrEmpty(_gatewayAudioOptionRight[MyGlobalConst.INDEV_INDEX]) ? string.Empty : _gatewayAudioOptionRight[MyGlobalConst.INDEV_INDEX].Remove(0, 2);
            }
        }

        public string RightHandsetInputGuid
        {
            get
            {
                return string.IsNullOrEmpty(_gatewayAudioOptionRight[MyGlobalConst.INDEV_GUID_INDEX]) ? string.Empty : _gatewayAudioOptionRight[MyGlobalConst.INDEV_GUID_INDEX].Remove(0, 2);
            }
        }

        public string RightHandsetOutput
        {
            get
            {
                return string.IsNullOrEmpty(_gatewayAudioOptionRight[MyGlobalConst.OUTDEV_INDEX]) ? string.Empty : _gatewayAudioOptionRight[MyGlobalConst.OUTDEV_INDEX].Remove(0, 2);
            }
        }

        public string RightHandsetOutputGuid
        {
            get
            {
                return string.IsNullOrEmpty(_gatewayAudioOptionRight[MyGlobalConst.OUTDEV_GUID_INDEX]) ? string.Empty : _gatewayAudioOptionRight[MyGlobalConst.OUTDEV_GUID_INDEX].Remove(0, 2);
            }
        }

        /// <summary>
        /// The shoutdown getters read the speaker-role array filled by RefreshShoutdownPrimary,
        /// with the same two-character prefix removal.
        /// </summary>
        public string ShoutdownInput
        {
            get
            {
                return string.IsNullOrEmpty(_gatewayAudioOptionShoutDown[MyGlobalConst.INDEV_INDEX]) ? string.Empty : _gatewayAudioOptionShoutDown[MyGlobalConst.INDEV_INDEX].Remove(0, 2);
            }
        }

        public string ShoutdownInputGuid
        {
            get
            {
                return string.IsNullOrEmpty(_gatewayAudioOptionShoutDown[MyGlobalConst.INDEV_GUID_INDEX]) ? string.Empty : _gatewayAudioOptionShoutDown[MyGlobalConst.INDEV_GUID_INDEX].Remove(0, 2);
            }
        }

        public string ShoutdownOuput
        {
            get
            {
                return string.IsNullOrEmpty(_gatewayAudioOptionShoutDown[MyGlobalConst.OUTDEV_INDEX]) ? string.Empty : _gatewayAudioOptionShoutDown[MyGlobalConst.OUTDEV_INDEX].Remove(0, 2);
            }
        }

        public string ShoutdownOuputGuid
        {
            get
            {
                return string.IsNullOrEmpty(_gatewayAudioOptionShoutDown[MyGlobalConst.OUTDEV_GUID_INDEX]) ? string.Empty : _gatewayAudioOptionShoutDown[MyGlobalConst.OUTDEV_GUID_INDEX].Remove(0, 2);
            }
        }

        /// <summary>
        /// Determines whether an output device uses inherently low-echo hardware.
        /// </summary>
        private bool isLowEchoDevice(string deviceName)
        {
            // This is a case-insensitive substring match, so a name containing one of these words
            // or model prefixes anywhere counts; for example "USB HEADSET (2)" matches "Headset".
            // A null name throws from IndexOf, so callers must pass a non-null output name.
            return deviceName.IndexOf("Headset", System.StringComparison.OrdinalIgnoreCase) >= 0
                || deviceName.IndexOf("Earphone", System.StringComparison.OrdinalIgnoreCase) >= 0
                || deviceName.IndexOf("Headphone", System.StringComparison.OrdinalIgnoreCase) >= 0
                || deviceName.IndexOf("Handset", System.StringComparison.OrdinalIgnoreCase) >= 0
                || deviceName.IndexOf("Sennheiser SC", System.StringComparison.OrdinalIgnoreCase) >= 0
                || deviceName.IndexOf("Jabra Engage", System.StringComparison.OrdinalIgnoreCase) >= 0
                || deviceName.IndexOf("Jabra Evolve2", System.StringComparison.OrdinalIgnoreCase) >= 0
                || deviceName.IndexOf("Jabra EVOLVE LINK", System.StringComparison.OrdinalIgnoreCase) >= 0
                || deviceName.IndexOf("Jabra LINK", System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Calculates the effective AEC mode based on user preference and device context.
        /// - userPrefValue &lt; 4: forwarded directly, unless the output device is a low-echo device that is not a known handset
        ///   (or, for a non-handset role, the value is not 3), in which case AEC0 is used.
        /// - userPrefValue 4-6: translated by subtracting 3.
        /// - Any other value: standard AEC.
        /// </summary>
        private int CalculateAecMode(int userPrefValue, bool isHandsetDeviceSet, bool isKnownHandset, string outputDeviceName)
        {
            // Worked cases for the handset role: preference 2 with output "USB Headset" that is
            // not known gives AEC0 through the second clause. The same output marked as known
            // gives 2, because the first clause needs a non-handset role. For the speaker role,
            // preference 3 with a low-echo output marked as known is forwarded as 3, while
            // preference 1 with any low-echo output gives AEC0. Negative preferences also fall
            // into this branch.
            if (userPrefValue < 4)
            {
                // Low-echo context: AEC0.
                if ((userPrefValue != 3 && !isHandsetDeviceSet && isLowEchoDevice(outputDeviceName)) || (!isKnownHandset && isLowEchoDevice(outputDeviceName)))
                {
                    return (int)TxMixerAecMode.AEC0;
                }
                // Forwarded directly.
                return userPrefValue;
            }

            // Maps 4 to 1, 5 to 2 and 6 to 3.
            if (userPrefValue < 7)
            {
                // Translated by subtracting 3.
                return userPrefValue - 3;
            }

            // Invalid user preference value: default to standard AEC.
            return (int)TxMixerAecMode.StdAEC;
        }

        /// <summary>
        /// Calculates the effective AEC generation based on user preference and aec mode.
        /// - userPrefValue == 0 (Auto) with an AEC mode other than AEC0: Legacy AEC.
        /// - Any other combination: AudioMixer.
        /// </summary>
        private int CalculateAecGeneration(int userPrefValue, int aecMode)
        {
            // Only the raw preference is compared with Auto, so preferences 4–6 always yield
            // AudioMixer even after translation. Auto yields LegacyAec unless the computed mode
            // equals AEC0.
            if (userPrefValue == (int)TxMixerAudioProcessingChoice.Auto && aecMode != (int)TxMixerAecMode.AEC0)
            {
                return (int)AecGenerationType.LegacyAec;
            }

            return (int)AecGenerationType.AudioMixer;
        }
        
        /// <summary>
        /// Refreshes the audio devices for PDMG 
        /// </summary>
        public void RefreshShoutdownPrimary()
        {
            // The profile must be non-null, because its members are read directly.
            // HandsetOutputDevice must also be non-null for the Contains calls below, or the
            // method throws before anything is sent.
            var audioProfile = _audioProfileStore.SelectedAudioProfile;

            //==============================================
            //For Shoutdown Device
            //=============================================
            _gatewayAudioOptionShoutDown[MyGlobalConst.INDEV_INDEX] = GatewayOptionKey.INDEV.ToString() + "=" + (audioProfile.SpeakerInputDevice);
            // Each entry is the numeric key, '=' and the value; for example a speaker output named
            // "Speakers" gives "2=Speakers".
            _gatewayAudioOptionShoutDown[MyGlobalConst.OUTDEV_INDEX] = GatewayOptionKey.OUTDEV.ToString() + "=" + (audioProfile.SpeakerOutputDevice);
            // LOCAL_DEVICE_SEL carries the numeric value of the SPK target. The left and right
            // handset arrays put RX0 and RX1 in this slot.
            _gatewayAudioOptionShoutDown[MyGlobalConst.LOCAL_DEVICE_SEL] = GatewayOptionKey.LOCAL_DEVICE_SEL.ToString() + "=" + (Convert.ToString(Convert.ToInt32(AudioDeviceTarget.SPK)));

            _gatewayAudioOptionShoutDown[MyGlobalConst.AEC_INDEX] = GatewayOptionKey.AEC.ToString() + "=" + _applicationSettingsCacheService.AudioSettings.SpeakerAcousticEchoCancellation.ToString();
            _gatewayAudioOptionShoutDown[MyGlobalConst.NOISESUP_INDEX] = GatewayOptionKey.NOISESUP.ToString() + "=" + _applicationSettingsCacheService.AudioSettings.SpeakerNoiseSuppression.ToString();

            // This check reads the handset output name, not the speaker output, and its result is
            // passed as the known-handset flag. Because isHandsetDeviceSet is false for this role,
            // CalculateAecMode forces AEC0 for a low-echo speaker output unless the preference is
            // 3 and this flag is set.
            bool isSpeakerSet = audioProfile.HandsetOutputDevice.Contains("CloudHub Left") || audioProfile.HandsetOutputDevice.Contains("CloudHub Right");
            int aecMode = CalculateAecMode(_userPreferenceCacheService.Audio.AecMode, false, isSpeakerSet, audioProfile.SpeakerOutputDevice);
            // The mode and the generation both come from the same Audio.AecMode preference. This
            // array writes the delay-agnostic, conservative-NLP and moderate-suppression slots
            // regardless of generation, unlike the handset arrays.
            _gatewayAudioOptionShoutDown[MyGlobalConst.NEXTGENERATION_AEC_INDEX] = GatewayOptionKey.NEXTGENERATION_AEC.ToString() + "=" + Convert.ToString(aecMode);
            _gatewayAudioOptionShoutDown[MyGlobalConst.AEC_GENERATION] = GatewayOptionKey.AEC_GENERATION.ToString() + "=" + Convert.ToString(CalculateAecGeneration(_userPreferenceCacheService.Audio.AecMode, aecMode));
            _gatewayAudioOptionShoutDown[MyGlobalConst.DELAYAGNOSTIC_AEC_INDEX] = GatewayOptionKey.DELAYAGNOSTIC_AEC.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.DelayAgnosticAec);
            _gatewayAudioOptionShoutDown[MyGlobalConst.EXPERIMENTAL_NS_INDEX] = GatewayOptionKey.EXPERIMENTAL_NS.ToString() + "=" + Convert.ToString(audioProfile.MicrophoneNoiseReduction);

            _gatewayAudioOptionShoutDown[MyGlobalConst.AGC_INDEX] = GatewayOptionKey.AGC.ToString() + "=" + "1";
            _gatewayAudioOptionShoutDown[MyGlobalConst.INDEV_WASAPI_EXCLUSIVE] = GatewayOptionKey.INDEV_WASAPI_EXCLUSIVE.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.InputDeviceWasapi);
            _gatewayAudioOptionShoutDown[MyGlobalConst.OUTDEV_WASAPI_EXCLUSIVE] = GatewayOptionKey.OUTDEV_WASAPI_EXCLUSIVE.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.OutputDeviceWasapi);

            // EXPAEC and AEC_DELAY_CORRECTION both map to key 23. They occupy slots 6 and 41, so
            // this array emits "23=" twice with the same AecDelayCorrection value.
            _gatewayAudioOptionShoutDown[MyGlobalConst.EXPAEC_INDEX] = GatewayOptionKey.EXPAEC.ToString() + "=" + _userPreferenceCacheService.AudioSpkr.AecDelayCorrection.ToString();

            _gatewayAudioOptionShoutDown[MyGlobalConst.DSCPEN_INDEX] = GatewayOptionKey.DSCPEN.ToString() + "=" + "1";
            _gatewayAudioOptionShoutDown[MyGlobalConst.AGC_TARGETLVL_INDEX] = GatewayOptionKey.AGC_TARGETLVL.ToString() + "=" + _userPreferenceCacheService.AudioSpkr.AgcTargetLeveldBfs.ToString();
            _gatewayAudioOptionShoutDown[MyGlobalConst.AGC_COMPGAIN_INDEX] = GatewayOptionKey.AGC_COMPGAIN.ToString() + "=" + "0";

            _gatewayAudioOptionShoutDown[MyGlobalConst.PLAYOUT_DEVICE_RESYNC] = GatewayOptionKey.PLAYOUT_DEVICE_RESYNC.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.PlayoutDeviceResyncSec);

            // The GUID slots mirror the name slots. A null GUID produces just "3=" or "4=", which
            // the getters return as empty; IsGuidMappingIncomplete reports when all four profile
            // GUIDs are blank.
            _gatewayAudioOptionShoutDown[MyGlobalConst.INDEV_GUID_INDEX] = GatewayOptionKey.INDEV_GUID.ToString() + "=" + (audioProfile.SpeakerInputDeviceGuid);
            _gatewayAudioOptionShoutDown[MyGlobalConst.OUTDEV_GUID_INDEX] = GatewayOptionKey.OUTDEV_GUID.ToString() + "=" + (audioProfile.SpeakerOutputDeviceGuid);

            _gatewayAudioOptionShoutDown[MyGlobalConst.AEC_ATTENUATION_DB] = GatewayOptionKey.AEC_ATTENUATION_DB.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.AecAttenuationDb);

            // The bool is written explicitly as "1" or "0".
            _gatewayAudioOptionShoutDown[MyGlobalConst.AEC_CONSERVATIVE_NLP] = GatewayOptionKey.AEC_CONSERVATIVE_NLP.ToString() + "=" + (_userPreferenceCacheService.AudioSpkr.AecConservativeNLP ? "1" : "0");
            _gatewayAudioOptionShoutDown[MyGlobalConst.AEC_DELAY_CORRECTION] = GatewayOptionKey.AEC_DELAY_CORRECTION.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.AecDelayCorrection);
            _gatewayAudioOptionShoutDown[MyGlobalConst.AUTO_MIC_GAIN_REDUCTION] = GatewayOptionKey.AUTO_MIC_GAIN_REDUCTION.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.EnableAutoMicGainReduction);           
            _gatewayAudioOptionShoutDown[MyGlobalConst.AUTO_CH_AGC] = GatewayOptionKey.AUTO_CH_AGC.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.EnableChAgc);
            _gatewayAudioOptionShoutDown[MyGlobalConst.AEC_MODERATE_SUPPRESION] = GatewayOptionKey.AEC_MODERATE_SUPPRESION.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.General.UseModerateAec);

            // Mic boost is applied directly through the audio control before the array is sent,
            // not as a slot in the array.
            _audioControlService.SetExtraMicGain(true, audioProfile.MicrophoneBoost, WebRtcEngineDevice.SpeakerDevice);
            // The string is concatenated onto the int key, so the entry reads "42=1" or "42=0".
            // The slot is rewritten on every refresh, so it never keeps a value from an earlier
            // one.
            if (AudioHelper.IsCloudHubInternal(audioProfile))
                _gatewayAudioOptionShoutDown[MyGlobalConst.CLOUDHUB_INTERNAL_MIC] = GatewayOptionKey.CLOUDHUB_INTERNAL_MIC + "=1";
            else
                _gatewayAudioOptionShoutDown[MyGlobalConst.CLOUDHUB_INTERNAL_MIC] = GatewayOptionKey.CLOUDHUB_INTERNAL_MIC + "=0";

            // Sends the completed speaker array. AfterDeviceAssignments runs only after this call,
            // so unmute and EQ apply to the devices just assigned.
            _audioControlService.SetAudioDevices(AudioDeviceTarget.SPK, _gatewayAudioOptionShoutDown);

            AfterDeviceAssignments(WebRtcEngineDevice.SpeakerDevice);

            // Exclusive-mode success is checked only when the speaker output WASAPI preference is
            // exactly 1. Any other value passes null to the exclusivity service rather than true
            // or false.
            bool? supported = null;
            if (_userPreferenceCacheService.AudioSpkr.OutputDeviceWasapi == 1)
            {
                supported = _audioControlService.CheckExclusiveModeSuccess(true, AudioDeviceTarget.SPK);
            }
            _deviceExclusivityService.OnSetAudioDevices(supported);
        }

        /// <summary>
        /// Refreshes the audio devices for the left handset.
        /// </summary>
        public void RefreshDeviceLeft()
        {
            // Fills the left-handset array for target RX0, differing from the speaker path in
            // several ways. It adds AEC_MOBILE, writes the three legacy tuning slots only for
            // LegacyAec, and writes sidetone volume only for hub outputs. It sets no mic boost,
            // playout resync, attenuation, mic-gain reduction, channel AGC, second
            // delay-correction slot or internal-mic flag, and it runs no exclusivity check.
            var audioProfile = _audioProfileStore.SelectedAudioProfile;

            _gatewayAudioOptionLeft[MyGlobalConst.INDEV_INDEX] = GatewayOptionKey.INDEV.ToString() + "=" + (audioProfile.HandsetInputDevice);
            _gatewayAudioOptionLeft[MyGlobalConst.OUTDEV_INDEX] = GatewayOptionKey.OUTDEV.ToString() + "=" + (audioProfile.HandsetOutputDevice);
            _gatewayAudioOptionLeft[MyGlobalConst.LOCAL_DEVICE_SEL] = GatewayOptionKey.LOCAL_DEVICE_SEL.ToString() + "=" + Convert.ToString(Convert.ToInt32(AudioDeviceTarget.RX0));
            _gatewayAudioOptionLeft[MyGlobalConst.AEC_INDEX] = GatewayOptionKey.AEC.ToString() + "=" + _applicationSettingsCacheService.AudioSettings.SpeakerAcousticEchoCancellation.ToString();
            _gatewayAudioOptionLeft[MyGlobalConst.AEC_MOBILE_INDEX] = GatewayOptionKey.AEC_MOBILE.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.Audio.AecMobile);

            bool isSpeakerSet = audioProfile.HandsetOutputDevice.Contains("CloudHub Left") ||
                                audioProfile.HandsetOutputDevice.Contains("CloudHub Right");
            // A CloudHub or "Dalmemex Handset" output counts as a known handset. This exempts it
            // from the forced AEC0 when its name also matches the low-echo list.
            bool isKnownHandset = audioProfile.HandsetOutputDevice.Contains("Dalmemex Handset");
            // Suppose preference 2 and an output "Office Headset" that matches neither the hub
            // names nor the known-handset check. That gives AEC0 (low-echo and not known) and then
            // AudioMixer. An output that does match the known-handset check is forwarded as 2.
            int aecMode = CalculateAecMode(_userPreferenceCacheService.Audio.AecMode, true, isSpeakerSet || isKnownHandset, audioProfile.HandsetOutputDevice);
            var aecGeneration = CalculateAecGeneration(_userPreferenceCacheService.Audio.AecMode, aecMode);
            _gatewayAudioOptionLeft[MyGlobalConst.NEXTGENERATION_AEC_INDEX] = GatewayOptionKey.NEXTGENERATION_AEC.ToString() + "=" + Convert.ToString(aecMode);

            _gatewayAudioOptionLeft[MyGlobalConst.AEC_GENERATION] = GatewayOptionKey.AEC_GENERATION.ToString() + "=" + Convert.ToString(aecGeneration);

            // When the generation is AudioMixer these three slots are left as they were. Values
            // from an earlier legacy refresh therefore stay in the array and are sent again.
            if (aecGeneration == (int)AecGenerationType.LegacyAec)
            {
                _gatewayAudioOptionLeft[MyGlobalConst.DELAYAGNOSTIC_AEC_INDEX] = GatewayOptionKey.DELAYAGNOSTIC_AEC.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.DelayAgnosticAec);
                _gatewayAudioOptionLeft[MyGlobalConst.AEC_CONSERVATIVE_NLP] = GatewayOptionKey.AEC_CONSERVATIVE_NLP.ToString() + "=" + (_userPreferenceCacheService.AudioSpkr.AecConservativeNLP ? "1" : "0");
                _gatewayAudioOptionLeft[MyGlobalConst.AEC_MODERATE_SUPPRESION] = GatewayOptionKey.AEC_MODERATE_SUPPRESION.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.General.UseModerateAec);
            }

            _gatewayAudioOptionLeft[MyGlobalConst.NOISESUP_INDEX] = GatewayOptionKey.NOISESUP.ToString() + "=" + _applicationSettingsCacheService.AudioSettings.SpeakerNoiseSuppression.ToString();

            _gatewayAudioOptionLeft[MyGlobalConst.AGC_INDEX] = GatewayOptionKey.AGC.ToString() + "=" + "1";
            _gatewayAudioOptionLeft[MyGlobalConst.EXPAEC_INDEX] = GatewayOptionKey.EXPAEC.ToString() + "=" + _userPreferenceCacheService.AudioSpkr.AecDelayCorrection.ToString();

            _gatewayAudioOptionLeft[MyGlobalConst.DSCPEN_INDEX] = GatewayOptionKey.DSCPEN.ToString() + "=" + "1";
            _gatewayAudioOptionLeft[MyGlobalConst.AGC_TARGETLVL_INDEX] = GatewayOptionKey.AGC_TARGETLVL.ToString() + "=" + _userPreferenceCacheService.AudioSpkr.AgcTargetLeveldBfs.ToString();
            _gatewayAudioOptionLeft[MyGlobalConst.AGC_COMPGAIN_INDEX] = GatewayOptionKey.AGC_COMPGAIN.ToString() + "=" + "0";

            _gatewayAudioOptionLeft[MyGlobalConst.INDEV_GUID_INDEX] = GatewayOptionKey.INDEV_GUID.ToString() + "=" + audioProfile.HandsetInputDeviceGuid;
            _gatewayAudioOptionLeft[MyGlobalConst.OUTDEV_GUID_INDEX] = GatewayOptionKey.OUTDEV_GUID.ToString() + "=" + audioProfile.HandsetOutputDeviceGuid;

            // The left handset uses the ...Left WASAPI preferences, the right handset the ...Right
            // ones, and the speaker role the unsuffixed ones.
            _gatewayAudioOptionLeft[MyGlobalConst.INDEV_WASAPI_EXCLUSIVE] = GatewayOptionKey.INDEV_WASAPI_EXCLUSIVE.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.InputDeviceWasapiLeft);
            _gatewayAudioOptionLeft[MyGlobalConst.OUTDEV_WASAPI_EXCLUSIVE] = GatewayOptionKey.OUTDEV_WASAPI_EXCLUSIVE.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.OutputDeviceWasapiLeft);
            _gatewayAudioOptionLeft[MyGlobalConst.EXPERIMENTAL_NS_INDEX] = GatewayOptionKey.EXPERIMENTAL_NS.ToString() + "=" + Convert.ToString(audioProfile.HandsetLeftNoiseReduction);

            // Sidetone volume is written only for hub outputs. A later refresh with a different
            // output leaves the earlier value in slot 42.
            if (isSpeakerSet)
            {
                _gatewayAudioOptionLeft[MyGlobalConst.CLOUDHUB_SIDETONE_VOLUME] = GatewayOptionKey.CLOUDHUB_SIDETONE_VOLUME.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.Audio.SidetoneVolumePercent);
            }

            _audioControlService.SetAudioDevices(AudioDeviceTarget.RX0, _gatewayAudioOptionLeft);
            AfterDeviceAssignments(WebRtcEngineDevice.HandsetDeviceLeft);
        }

        /// <summary>
        /// Refreshes the audio devices for the right handset when the extra device is enabled.
        /// </summary>
        public void RefreshDeviceRight()
        {
            // Nothing runs when ExtraDeviceEnabled is false. No array is sent for RX1, and the
            // right array and its getters keep their previous contents.
            var audioProfile = _audioProfileStore.SelectedAudioProfile;

            if (audioProfile.ExtraDeviceEnabled)
            {
                _gatewayAudioOptionRight[MyGlobalConst.INDEV_INDEX] = GatewayOptionKey.INDEV.ToString() + "=" + (audioProfile.HandsetRightInputDevice);
                _gatewayAudioOptionRight[MyGlobalConst.OUTDEV_INDEX] = GatewayOptionKey.OUTDEV.ToString() + "=" + (audioProfile.HandsetRightOutputDevice);
                _gatewayAudioOptionRight[MyGlobalConst.LOCAL_DEVICE_SEL] = GatewayOptionKey.LOCAL_DEVICE_SEL.ToString() + "=" + Convert.ToString(Convert.ToInt32(AudioDeviceTarget.RX1));
                _gatewayAudioOptionRight[MyGlobalConst.AEC_INDEX] = GatewayOptionKey.AEC.ToString() + "=" + _applicationSettingsCacheService.AudioSettings.SpeakerAcousticEchoCancellation.ToString();
                _gatewayAudioOptionRight[MyGlobalConst.AEC_MOBILE_INDEX] = GatewayOptionKey.AEC_MOBILE.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.Audio.AecMobile);

                bool isSpeakerSet = audioProfile.HandsetRightOutputDevice.Contains("CloudHub Left") ||
                                    audioProfile.HandsetRightOutputDevice.Contains("CloudHub Right");
                bool isKnownHandset = audioProfile.HandsetRightOutputDevice.Contains("Dalmemex Handset");
                // The handset role logic is the same as on the left, applied to the right output
                // name, so the same worked cases hold.
                int aecMode = CalculateAecMode(_userPreferenceCacheService.Audio.AecMode, true, isSpeakerSet || isKnownHandset, audioProfile.HandsetRightOutputDevice);
                var aecGeneration = CalculateAecGeneration(_userPreferenceCacheService.Audio.AecMode, aecMode);
                _gatewayAudioOptionRight[MyGlobalConst.NEXTGENERATION_AEC_INDEX] = GatewayOptionKey.NEXTGENERATION_AEC.ToString() + "=" + Convert.ToString(aecMode);

                _gatewayAudioOptionRight[MyGlobalConst.AEC_GENERATION] = GatewayOptionKey.AEC_GENERATION.ToString() + "=" + Convert.ToString(aecGeneration);

                if (aecGeneration == (int)AecGenerationType.LegacyAec)
                {
                    _gatewayAudioOptionRight[MyGlobalConst.DELAYAGNOSTIC_AEC_INDEX] = GatewayOptionKey.DELAYAGNOSTIC_AEC.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.DelayAgnosticAec);
                    _gatewayAudioOptionRight[MyGlobalConst.AEC_CONSERVATIVE_NLP] = GatewayOptionKey.AEC_CONSERVATIVE_NLP.ToString() + "=" + (_userPreferenceCacheService.AudioSpkr.AecConservativeNLP ? "1" : "0");
                    _gatewayAudioOptionRight[MyGlobalConst.AEC_MODERATE_SUPPRESION] = GatewayOptionKey.AEC_MODERATE_SUPPRESION.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.General.UseModerateAec);
                }

                _gatewayAudioOptionRight[MyGlobalConst.NOISESUP_INDEX] = GatewayOptionKey.NOISESUP.ToString() + "=" + _applicationSettingsCacheService.AudioSettings.SpeakerNoiseSuppression.ToString();

                _gatewayAudioOptionRight[MyGlobalConst.AGC_INDEX] = GatewayOptionKey.AGC.ToString() + "=" + "1";
                _gatewayAudioOptionRight[MyGlobalConst.EXPAEC_INDEX] = GatewayOptionKey.EXPAEC.ToString() + "=" + _userPreferenceCacheService.AudioSpkr.AecDelayCorrection.ToString();

                _gatewayAudioOptionRight[MyGlobalConst.DSCPEN_INDEX] = GatewayOptionKey.DSCPEN.ToString() + "=" + "1";
                _gatewayAudioOptionRight[MyGlobalConst.AGC_TARGETLVL_INDEX] = GatewayOptionKey.AGC_TARGETLVL.ToString() + "=" + _userPreferenceCacheService.AudioSpkr.AgcTargetLeveldBfs.ToString();
                _gatewayAudioOptionRight[MyGlobalConst.AGC_COMPGAIN_INDEX] = GatewayOptionKey.AGC_COMPGAIN.ToString() + "=" + "0";

                _gatewayAudioOptionRight[MyGlobalConst.INDEV_GUID_INDEX] = GatewayOptionKey.INDEV_GUID.ToString() + "=" + audioProfile.HandsetRightInputDeviceGuid;
                _gatewayAudioOptionRight[MyGlobalConst.OUTDEV_GUID_INDEX] = GatewayOptionKey.OUTDEV_GUID.ToString() + "=" + audioProfile.HandsetRightOutputDeviceGuid;

                _gatewayAudioOptionRight[MyGlobalConst.INDEV_WASAPI_EXCLUSIVE] = GatewayOptionKey.INDEV_WASAPI_EXCLUSIVE.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.InputDeviceWasapiRight);
                _gatewayAudioOptionRight[MyGlobalConst.OUTDEV_WASAPI_EXCLUSIVE] = GatewayOptionKey.OUTDEV_WASAPI_EXCLUSIVE.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.AudioSpkr.OutputDeviceWasapiRight);
                _gatewayAudioOptionRight[MyGlobalConst.EXPERIMENTAL_NS_INDEX] = GatewayOptionKey.EXPERIMENTAL_NS.ToString() + "=" + Convert.ToString(audioProfile.HandsetRightNoiseReduction);
                
                if (isSpeakerSet)
                {
                    // For a hub output, the right handset is explicitly unmuted before
                    // SetAudioDevices, which the left path does not do. AfterDeviceAssignments may
                    // unmute again if the helper reports a hub device.
                    _audioControlService.SetSystemMicInputMute(false, WebRtcEngineDevice.HandsetDeviceRight);
                    _gatewayAudioOptionRight[MyGlobalConst.CLOUDHUB_SIDETONE_VOLUME] = GatewayOptionKey.CLOUDHUB_SIDETONE_VOLUME.ToString() + "=" + Convert.ToString(_userPreferenceCacheService.Audio.SidetoneVolumePercent);
                }

                _audioControlService.SetAudioDevices(AudioDeviceTarget.RX1, _gatewayAudioOptionRight);

                AfterDeviceAssignments(WebRtcEngineDevice.HandsetDeviceRight);
            }
        }

        /// <summary>
        /// The helper decides whether the role's device is a hub device and sets eqPresetIndex
        /// through its out parameter. Unmuting happens only for hub devices, but the EQ gain is
        /// applied for every role with whatever index the helper produced. This method is public,
        /// so callers can reapply these steps for a role without rebuilding its array.
        /// </summary>
        public void AfterDeviceAssignments(WebRtcEngineDevice logicalDevice)
        {
            int eqPresetIndex;
            if (AudioHelper.IsCloudHubDevice(_audioProfileStore.SelectedAudioProfile, _applicationSettingsCacheService.AudioSettings, _userPreferenceCacheService.AudioSpkr, logicalDevice, out eqPresetIndex))
                _audioControlService.SetSystemMicInputMute(false, logicalDevice);
            _audioControlService.SetOutputEqFilterGain(eqPresetIndex, AudioHelper.ToAudioDeviceTarget(logicalDevice));
        }

        /// <summary>
        /// Two blank GUIDs count as different devices, so unset mappings never match. Otherwise
        /// this is an ordinal, case-sensitive string comparison.
        /// </summary>
        private bool IsSameDevice(string firstInputGuid, string secondInputGuid)
        {
            if (string.IsNullOrWhiteSpace(firstInputGuid) && string.IsNullOrWhiteSpace(secondInputGuid))
                return false;

            return firstInputGuid == secondInputGuid;
        }

        /// <summary>
        /// These are slot positions within the 46-entry option arrays. Slots 9–21, 31 and 32 have
        /// no constant, so they are never written by this class and stay null.
        /// </summary>
        private static class MyGlobalConst
        {
            public const int INDEV_INDEX = 0;
            public const int OUTDEV_INDEX = 1;
            public const int AEC_INDEX = 2;
            public const int AGC_INDEX = 3;
            public const int NOISESUP_INDEX = 4;
            public const int DSCPEN_INDEX = 5;
            public const int EXPAEC_INDEX = 6;
            public const int AGC_TARGETLVL_INDEX = 7;
            public const int AGC_COMPGAIN_INDEX = 8;
            public const int LOCAL_DEVICE_SEL = 22;
            public const int INTELLIGIBILITY_ENHANCE_INDEX = 23;
            public const int NEXTGENERATION_AEC_INDEX = 24;
            public const int DELAYAGNOSTIC_AEC_INDEX = 25;
            public const int EXPERIMENTAL_NS_INDEX = 26;
            public const int OPUS_FEC_INDEX = 27;
            public const int AUDIO_BITRATE_EST_INDEX = 28;
            public const int INDEV_WASAPI_EXCLUSIVE = 29;
            public const int OUTDEV_WASAPI_EXCLUSIVE = 30;
            public const int INDEV_GUID_INDEX = 33;
            public const int OUTDEV_GUID_INDEX = 34;
            public const int AEC_MOBILE_INDEX = 35;
            public const int PLAYOUT_DEVICE_RESYNC = 36;
            public const int AEC_CONSERVATIVE_NLP = 37;
            public const int AEC_ATTENUATION_DB = 38;
            public const int AUTO_MIC_GAIN_REDUCTION = 39;  
            public const int AUTO_CH_AGC = 40;
            public const int AEC_DELAY_CORRECTION = 41;
            public const int CLOUDHUB_SIDETONE_VOLUME = 42;
            public const int CLOUDHUB_INTERNAL_MIC = 43;
            public const int AEC_MODERATE_SUPPRESION = 44;
            public const int AEC_GENERATION = 45;
        }

        /// <summary>
        /// These are the numeric keys written before '=' in each entry, and they differ from the
        /// slot index; for example slot 45 carries key 44 and slot 24 carries key 26. The getters'
        /// Remove(0, 2) depends on INDEV, OUTDEV, INDEV_GUID and OUTDEV_GUID staying single-digit.
        /// </summary>
        private static class GatewayOptionKey
        {
            public const int INDEV = 1;
            public const int OUTDEV = 2;
            public const int INDEV_GUID = 3;
            public const int OUTDEV_GUID = 4;
            public const int AEC = 6;
            public const int AGC = 7;
            public const int NOISESUP = 9;
            public const int AGC_COMPGAIN = 14;
            public const int AGC_TARGETLVL = 16;
            public const int DSCPEN = 18;
            public const int EXPAEC = 23;
            public const int AEC_DELAY_CORRECTION = 23;
            public const int LOCAL_DEVICE_SEL = 24;
            public const int NEXTGENERATION_AEC = 26;
            public const int DELAYAGNOSTIC_AEC = 27;
            public const int EXPERIMENTAL_NS = 28;
            public const int INDEV_WASAPI_EXCLUSIVE = 32;
            public const int OUTDEV_WASAPI_EXCLUSIVE = 33;
            public const int AEC_MOBILE = 34;
            public const int PLAYOUT_DEVICE_RESYNC = 35;
            public const int AEC_CONSERVATIVE_NLP = 36;
            public const int AEC_ATTENUATION_DB = 37;
            public const int AUTO_MIC_GAIN_REDUCTION = 38;
            public const int AUTO_CH_AGC = 39;
            public const int CLOUDHUB_SIDETONE_VOLUME = 41;
            public const int CLOUDHUB_INTERNAL_MIC = 42;
            public const int AEC_MODERATE_SUPPRESION = 43;
            public const int AEC_GENERATION = 44;
        }
    }
}
