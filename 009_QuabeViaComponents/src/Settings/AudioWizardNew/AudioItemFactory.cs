/*
 * Builds and caches one audio item per supported device target and moves device choices between
 * the application settings cache, the user preference cache and the audio device manager. Get
 * creates an item on first request, fills its boost, default flags, mic level and input and output
 * adapters from the caches, and returns the same instance afterwards. SyncDeviceInputOutput
 * resolves stored device name and guid pairs against the manager's current device lists. SaveAsync
 * writes the chosen devices back into both caches, saves them and raises OnDeviceChanged.
 * RegisterAudioDeviceManager has to be called before Get, SyncDeviceInputOutput or SaveAsync,
 * since all three can dereference the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MineTra.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState.CloudHub;
using C9CloudHub.Contracts.Services;
using NLog;
using Prism.Ioc;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    public class AudioItemFactory : IAudioItemFactory
    {
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IAudioControl _audioControl;
        private readonly IAudioService _audioService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IContainerProvider _container;
        private readonly ICloudHubService _cloudHubService;
        /// <summary>
        /// Set only through RegisterAudioDeviceManager; items created before it is set are
        /// constructed with whatever value it held then.
        /// </summary>
        private IAudioDeviceManager _audioDeviceManager;

        /// <summary>
        /// One item per target, shared by every caller of Get.
        /// </summary>
        private Dictionary<AudioDeviceTarget, IAudioItem> _audioItems = new Dictionary<AudioDeviceTarget, IAudioItem>();
        public AudioItemFactory(IApplicationSettingsCacheService applicationSettingsCacheService, IAudioControl audioControl, IAudioService audioService, IUserPreferenceCacheService userPreferenceCacheService, IUserInfoCacheService userInfoCacheService, IContainerProvider container, ICloudHubService cloudHubService)
        {
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _audioControl = audioControl;
            _audioService = audioService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _userInfoCacheService = userInfoCacheService;
            _container = container;
            _cloudHubService = cloudHubService;
        }

        public IAudioItem Get(AudioDeviceTarget deviceType)
        {
            // Repeated calls return the same instance, so later changes to the caches reach an
            // existing item only if SyncDeviceInputOutput is called on it again.
            if (_audioItems.TryGetValue(deviceType, out var audioItem))
            {
                return audioItem;
            }

            // The entry is added only after creation succeeds, so an unsupported target throws on
            // every call and is never cached.
            audioItem = CreateAudioItem(deviceType);

            _audioItems.Add(deviceType, audioItem);

            return audioItem;
        }

        /// <summary>
        /// Called from SetAudioAdapters when an item is created, and callable again later to
        /// refresh an item's adapters from the caches.
        /// </summary>
        public void SyncDeviceInputOutput(IAudioItem audioItem)
        {
            // Items without a destination are left untouched.
            if (audioItem?.DeviceDestination == null)
            {
                return;
            }

            var scacheInputDeviceGuid = _applicationSettingsCacheService.AudioSettings.GetInputDeviceGuid(audioItem.DeviceDestination);
            var scacheInputDeviceName = _applicationSettingsCacheService.AudioSettings.GetInputDeviceName(audioItem.DeviceDestination);
            var scacheOutputDeviceGuid = _applicationSettingsCacheService.AudioSettings.GetOutputDeviceGuid(audioItem.DeviceDestination);
            var scacheOutputDeviceName = _applicationSettingsCacheService.AudioSettings.GetOutputDeviceName(audioItem.DeviceDestination);

            var ucacheInputDeviceGuid = _userPreferenceCacheService.GetInputDeviceGuid(audioItem.DeviceDestination);
            var ucacheInputDeviceName = _userPreferenceCacheService.GetInputDeviceName(audioItem.DeviceDestination);
            var ucacheOutputDeviceGuid = _userPreferenceCacheService.GetOutputDeviceGuid(audioItem.DeviceDestination);
            var ucacheOutputDeviceName = _userPreferenceCacheService.GetOutputDeviceName(audioItem.DeviceDestination);

            // User preferences win over application settings, and a source is used only when both
            // its name and guid are non-empty; for example a user name "Headset" with an empty
            // guid falls through to the application settings pair. If neither source has a full
            // pair, Input keeps its current value.
            if (!string.IsNullOrEmpty(ucacheInputDeviceName) && !string.IsNullOrEmpty(ucacheInputDeviceGuid))
            {
                // If the stored pair matches no current device, Input becomes null rather than
                // keeping the old adapter.
                audioItem.Input = GetWindowAudioDeviceAdapter(ucacheInputDeviceName, ucacheInputDeviceGuid, _audioDeviceManager.InputDevices);
            }
            else if (!string.IsNullOrEmpty(scacheInputDeviceName) && !string.IsNullOrEmpty(scacheInputDeviceGuid))
            {
                audioItem.Input = GetWindowAudioDeviceAdapter(scacheInputDeviceName, scacheInputDeviceGuid, _audioDeviceManager.InputDevices);
            }

            // Outputs follow the same precedence independently of the input choice, so input and
            // output may come from different caches.
            if (!string.IsNullOrEmpty(ucacheOutputDeviceName) && !string.IsNullOrEmpty(ucacheOutputDeviceGuid))
            {
                audioItem.Output = GetWindowAudioDeviceAdapter(ucacheOutputDeviceName, ucacheOutputDeviceGuid, _audioDeviceManager.OutputDevices);
            }
            else if (!string.IsNullOrEmpty(scacheOutputDeviceName) && !string.IsNullOrEmpty(scacheOutputDeviceGuid))
            {
                audioItem.Output = GetWindowAudioDeviceAdapter(scacheOutputDeviceName, scacheOutputDeviceGuid, _audioDeviceManager.OutputDevices);
            }
        }

        /// <summary>
        /// Raises OnDeviceChanged with the flag; nothing happens when there are no subscribers.
        /// </summary>
        public void NotifyDeviceChanged(bool forceUserPrefSave) => OnDeviceChanged?.Invoke(forceUserPrefSave);

        /// <summary>
        /// Returns false when settings are missing or there is no user info. Otherwise it returns
        /// the result of the user-preference save when forced, or true when the save is not
        /// forced.
        /// </summary>
        public async Task<bool> SaveAsync(IAudioItem microphone, IAudioItem leftHandset, IAudioItem rightHandset, bool forceUserPrefSave = true)
        {
            var applicationSettingsCache = _applicationSettingsCacheService;
            // Nothing is written when the application settings have no audio section.
            if (applicationSettingsCache?.AudioSettings == null)
            {
                return false;
            }

            if (_userPreferenceCacheService != null)
            {
                // Default-device ids flow from the application settings into the user preferences
                // and the device manager; the manager receives them cast from int to
                // AudioDeviceTarget without a range check.
                _userPreferenceCacheService.General.DefaultShoutDownDevice = _applicationSettingsCacheService.AudioSettings.DefaultShoutDownDevice;
                _userPreferenceCacheService.General.DefaultRingDownDevice = _applicationSettingsCacheService.AudioSettings.DefaultRingDownDevice;
                _userPreferenceCacheService.General.DefaultPbxDevice = _applicationSettingsCacheService.AudioSettings.DefaultPbxDevice;
                _userPreferenceCacheService.General.DefaultIntercomDevice = _applicationSettingsCacheService.AudioSettings.DefaultIntercomDevice;
                _userPreferenceCacheService.General.DefaultCloudDialToneDevice = _applicationSettingsCacheService.AudioSettings.DefaultCloudDialToneDevice;
                _audioDeviceManager.PbxDefaultDevice = (AudioDeviceTarget) _applicationSettingsCacheService.AudioSettings.DefaultPbxDevice;
                _audioDeviceManager.ShoutDownDefaultDevice = (AudioDeviceTarget) _applicationSettingsCacheService.AudioSettings.DefaultShoutDownDevice;
                _audioDeviceManager.RingDownDefaultDevice = (AudioDeviceTarget) _applicationSettingsCacheService.AudioSettings.DefaultRingDownDevice;
                _audioDeviceManager.IntercomDefaultDevice = (AudioDeviceTarget) _applicationSettingsCacheService.AudioSettings.DefaultIntercomDevice;
                _audioDeviceManager.CloudDialToneDefaultDevice = (AudioDeviceTarget) _applicationSettingsCacheService.AudioSettings.DefaultCloudDialToneDevice;
                // The large-hoot default is always set to the microphone, whatever the settings
                // hold.
                _audioDeviceManager.LargeHootDefaultDevice = AudioDeviceTarget.Microphone;
            }

            var appSettings = applicationSettingsCache.AudioSettings;
            // Each non-null name or guid below is written to the user preference section and the
            // application settings in one chained assignment, so both caches hold the same value.
            var audioSettings = _userPreferenceCacheService.Audio;
            var speakerSettings = _userPreferenceCacheService.AudioSpkr;
            var dialPadPreferences = _userPreferenceCacheService.Pbx;

            // The left handset maps to the plain Hs fields and Handset settings, the right handset
            // to the R-suffixed and HandsetRight ones, and the microphone to the speaker section.
            if (leftHandset?.Input?.Name != null)
            {
                audioSettings.HsInputDevice = appSettings.HandsetInputDevice = leftHandset.Input.Name;
            }

            if (leftHandset?.Input?.Guid != null)
            {
                audioSettings.HsInputDeviceGuid = appSettings.HandsetInputDeviceGuid = leftHandset.Input.Guid;
                // When this item is the click-to-call default and the dial-tone product is Pbx,
                // its input guid also becomes the dial pad's recording device; items are processed
                // left, right, then microphone, so if several carry the flag the last one
                // processed wins.
                if (leftHandset.IsClickToCallDefault && _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
                {
                    dialPadPreferences.RecordingDeviceName = leftHandset?.Input?.Guid;
                }
            }

            if (leftHandset?.Output?.Name != null)
            {
                audioSettings.HsOutputDevice = appSettings.HandsetOutputDevice = leftHandset.Output.Name;
            }

            if (leftHandset?.Output?.Guid != null)
            {
                audioSettings.HsOutputDeviceGuid = appSettings.HandsetOutputDeviceGuid = leftHandset.Output.Guid;
                // Same rule for playback: the output guid, not the name, is stored as the dial
                // pad's playback device.
                if (leftHandset.IsClickToCallDefault && _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
                {
                    dialPadPreferences.PlaybackDeviceName = leftHandset.Output.Guid;
                }
            }

            if (rightHandset?.Input?.Name != null)
            {
                audioSettings.HsInputDeviceR = appSettings.HandsetRightInputDevice = rightHandset.Input.Name;
            }

            if (rightHandset?.Input?.Guid != null)
            {
                audioSettings.HsInputDeviceGuidR = appSettings.HandsetRightInputDeviceGuid = rightHandset.Input.Guid;
                if (rightHandset.IsClickToCallDefault && _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
                {
                    dialPadPreferences.RecordingDeviceName = rightHandset.Input.Guid;
                }
            }

            if (rightHandset?.Output?.Name != null)
            {
                audioSettings.HsOutputDeviceR = appSettings.HandsetRightOutputDevice = rightHandset?.Output.Name;
            }

            if (rightHandset?.Output?.Guid != null)
            {
                audioSettings.HsOutputDeviceGuidR = appSettings.HandsetRightOutputDeviceGuid = rightHandset?.Output.Guid;
                if (rightHandset.IsClickToCallDefault && _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
                {
                    dialPadPreferences.PlaybackDeviceName = rightHandset?.Output.Guid;
                }
            }

            if (microphone?.Input?.Name != null)
            {
                speakerSettings.InputDevice = appSettings.SpeakerInputDevice = microphone?.Input.Name;
            }

            if (microphone?.Input?.Guid != null)
            {
                speakerSettings.InputDeviceGuid = appSettings.SpeakerInputDeviceGuid = microphone?.Input.Guid;
                if (microphone.IsClickToCallDefault && _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
                {
                    dialPadPreferences.RecordingDeviceName = microphone?.Input.Guid;
                }
            }

            if (microphone?.Output?.Name != null)
            {
                speakerSettings.OutputDevice = appSettings.SpeakerOutputDevice = microphone?.Output.Name;
            }

            if (microphone?.Output?.Guid != null)
            {
                speakerSettings.OutputDeviceGuid = appSettings.SpeakerOutputDeviceGuid = microphone?.Output.Guid;
                if (microphone.IsClickToCallDefault && _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
                {
                    dialPadPreferences.PlaybackDeviceName = microphone?.Output.Guid;
                }
            }

            // A failed application-settings save is only logged; the method goes on and its result
            // does not depend on it.
            if (!_applicationSettingsCacheService.Save())
            {
                Logger.Error("_audioDeviceManager.SaveAsync - could not save application cache.");
            }

            // This check runs after the application settings are already saved, so returning false
            // here does not undo that save and skips OnDeviceChanged.
            if (_userInfoCacheService?.Value == null || _userPreferenceCacheService == null)
            {
                return false;
            }

            var saved = true;
            // With forceUserPrefSave false the user preferences are changed in memory only and
            // saved stays true.
            if (forceUserPrefSave)
            {
                saved = await _userPreferenceCacheService.SaveAsync();
                if (!saved)
                {
                    Logger.Error("_audioDeviceManager.SaveAsync - could not save user preferences.");
                }
            }

            // Listeners are told whether a user-preference save was requested, even when that save
            // failed.
            NotifyDeviceChanged(forceUserPrefSave);

            return saved;
        }

        public void RegisterAudioDeviceManager(IAudioDeviceManager audioDeviceManager)
        {
            // Items already created were given the previous manager at construction.
            _audioDeviceManager = audioDeviceManager;
        }

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        public event Action<bool> OnDeviceChanged;

        /// <summary>
        /// Each supported target gets a fixed display label and its own engine device and boost
        /// ids; the Microphone item uses the WinMM device.
        /// </summary>
        private IAudioItem CreateAudioItem(AudioDeviceTarget deviceType)
        {
            IAudioItem audioItem;
            switch (deviceType)
            {
                case AudioDeviceTarget.Microphone:
                    audioItem = new AudioItem("Microphone", WebRtcEngine.Microphone, WebRtcEngineDevice.WinMM, WebRtcEngineDevice.MicrophoneBoost, deviceType, _audioControl, _applicationSettingsCacheService, _audioService, _container, _userPreferenceCacheService, _audioDeviceManager, _userInfoCacheService, _cloudHubService);
                    break;
                case AudioDeviceTarget.HsLeft:
                    audioItem = new AudioItem("Left Handset", WebRtcEngine.Microphone, WebRtcEngineDevice.HeadsetLeft, WebRtcEngineDevice.HeadsetLeftBoost, deviceType, _audioControl, _applicationSettingsCacheService, _audioService, _container, _userPreferenceCacheService, _audioDeviceManager, _userInfoCacheService, _cloudHubService);
                    break;
                case AudioDeviceTarget.HsRight:
                    audioItem = new AudioItem("Right Handset", WebRtcEngine.Microphone, WebRtcEngineDevice.HeadsetRight, WebRtcEngineDevice.HeadsetRightBoost, deviceType, _audioControl, _applicationSettingsCacheService, _audioService, _container, _userPreferenceCacheService, _audioDeviceManager, _userInfoCacheService, _cloudHubService);
                    break;
                default:
                    // Any other target throws, and nothing is stored for it by Get.
                    throw new ArgumentOutOfRangeException(nameof(deviceType), deviceType, null);
            }

            SetAudioAdapters(audioItem);

            return audioItem;
        }

        private void SetAudioAdapters(IAudioItem audioItem)
        {
            // Default settings store device targets as ints, so the enum value is compared
            // numerically with each stored default.
            var deviceId = (int) audioItem.DeviceDestination;
            // Only the microphone allows boost, with its level taken from the application
            // settings.
            if (audioItem.DeviceDestination == AudioDeviceTarget.Microphone)
            {
                audioItem.AllowBoost = true;
                audioItem.BoostLevel = _applicationSettingsCacheService.AudioSettings.MicrophoneBoost;
            }

            SyncDeviceInputOutput(audioItem);
            // Each flag is true when the stored default for that role equals this item's target
            // value.
            audioItem.IsShoutDownDefault = _applicationSettingsCacheService.AudioSettings.DefaultShoutDownDevice == deviceId;
            audioItem.IsRingDownDefault = _applicationSettingsCacheService.AudioSettings.DefaultRingDownDevice == deviceId;
            audioItem.IsIntercomDefault = _applicationSettingsCacheService.AudioSettings.DefaultIntercomDevice == deviceId;
            audioItem.IsClickToCallDefault = _applicationSettingsCacheService.AudioSettings.DefaultPbxDevice == deviceId;
            audioItem.IsCloudDialToneDefault = _applicationSettingsCacheService.AudioSettings.DefaultCloudDialToneDevice == deviceId;

            var micVolume = _audioControl.GetMicVolume(audioItem.EngineDeviceType);
            // A negative volume is skipped and MicLevel keeps its value; otherwise the reading is
            // scaled against 255, e.g. 128 gives 128 / 255 × 100 ≈ 50.2, which Convert.ToInt32
            // rounds to 50.
            if (micVolume >= 0)
            {
                audioItem.MicLevel = Convert.ToInt32(micVolume / 255.0 * 100.0);
            }
        }

        private WindowAudioDeviceAdapter GetWindowAudioDeviceAdapter(string name, string guid, IList<WindowAudioDeviceAdapter> adapters)
        {
            // Both guid and name must match, ignoring case; the first match is returned, or null
            // when none does. Every caller passes a non-empty guid and name, so guid.Equals is not
            // called on null.
            return adapters.FirstOrDefault(a => guid.Equals(a.Guid, StringComparison.InvariantCultureIgnoreCase) && name.Equals(a.Name, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
