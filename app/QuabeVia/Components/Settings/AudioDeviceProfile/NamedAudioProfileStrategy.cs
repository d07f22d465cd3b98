/*
 * Selects and syncs the audio devices of a named profile, and unlike the custom strategy it never
 * falls back to the default microphone or speaker. On a USB device change it lets a matching
 * predefined profile take over only when some device of the profile is unavailable. Otherwise it
 * resyncs the microphone, the left handset and, when the profile enables the extra device, the
 * right handset, then checks device exclusivity.
 */
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using C9CloudHub.Contracts.Services;
using Prism.Ioc;
using System.Collections.Generic;

namespace QuabeVia.Components.Settings.AudioDeviceProfile
{
    public class NamedAudioProfileStrategy : AudioProfileStrategyBase, IAudioProfileStrategy
    {
        private readonly IDeviceExclusivityService _deviceExclusivityService;

        public NamedAudioProfileStrategy (ILogService logService, IApplicationSettingsCacheService applicationSettingsCacheService, IAudioControl audioControl, IAudioService audioService, IUserPreferenceCacheService userPreferenceCacheService, IUserInfoCacheService userInfoCacheService, IContainerProvider container, ICloudHubService cloudHubService, IVdiModeService vdiModeService, ITaskFactory taskFactory, IGatewayService gatewayService, IAudioProfileService audioProfileService, IDeviceExclusivityService deviceExclusivityService)
            : base(logService, applicationSettingsCacheService, audioControl, audioService, userPreferenceCacheService, userInfoCacheService, container, cloudHubService, vdiModeService, taskFactory, gatewayService, audioProfileService)
        {
            _deviceExclusivityService = deviceExclusivityService;
        }

        /// <summary>
        /// Adapters come straight from the profile, and syncResult is returned exactly as the
        /// caller passed it.
        /// </summary>
        public override IAudioItem CreateAudioItem (IAudioProfile audioProfile, AudioDeviceTarget audioDeviceType, IList<IWindowAudioDeviceAdapter> inputs, IList<IWindowAudioDeviceAdapter> outputs, IAudioItem item, ref SyncResult syncResult)
        {
            item = CreatePlainAudioItem(audioDeviceType, item);
            SetAudioAdapters(audioProfile, item, inputs, outputs);
            // Named does NOT validate use default mic/speaker if device can't be selected here
            return item;
        }

        /// <summary>
        /// Resyncs one slot from the profile against the current device lists; it produces no
        /// fallback result and no notification.
        /// </summary>
        public override void SyncAudioItem (IAudioProfile audioProfile, IList<IWindowAudioDeviceAdapter> inputs, IList<IWindowAudioDeviceAdapter> outputs, IAudioItem item)
        {
            CreatePlainAudioItem(item.DeviceDestination, item);
            SyncDeviceInputOutput(audioProfile, item, inputs, outputs);
            // Named does NOT validate use default mic/speaker if current one not available
        }

        /// <summary>
        /// The right handset is touched only when the profile enables the extra device.
        /// </summary>
        public override void SelectedProfileChanged (IAudioProfile selectedAudioProfile, System.Collections.ObjectModel.ObservableCollection<IWindowAudioDeviceAdapter> inputDevices, System.Collections.ObjectModel.ObservableCollection<IWindowAudioDeviceAdapter> outputDevices)
        {
            SetAudioAdapters(selectedAudioProfile, AudioDeviceManager.Microphone, inputDevices, outputDevices);
            SetAudioAdapters(selectedAudioProfile, AudioDeviceManager.LeftHandset, inputDevices, outputDevices);
            if (selectedAudioProfile.ExtraDeviceEnabled)
                SetAudioAdapters(selectedAudioProfile, AudioDeviceManager.RightHandset, inputDevices, outputDevices);
        }

        /// <summary>
        /// The method ends after the exclusivity check; it neither auto-saves the profile store nor
        /// refreshes devices through the audio service.
        /// </summary>
        public override void HandleUsbEventChange (IAudioProfile audioProfile, IList<IWindowAudioDeviceAdapter> inputs, IList<IWindowAudioDeviceAdapter> outputs)
        {
            // Step 0: Check if all profile devices are available — if so, skip matched profile check
            bool allDevicesAvailable = AudioProfileService.AudioProfileStore.CheckIfAllDevicesAvailable(audioProfile, inputs, outputs);

            // When every device of the profile is present, the profile stays active even if a
            // predefined profile would also match; only when something is missing does
            // TrySetMatchedProfile get a chance, and if it succeeds the whole sync is skipped.
            if (!allDevicesAvailable && TrySetMatchedProfile(inputs, outputs))
            {
                return;
            }

            // Step 1: Sync each named profile device
            SyncDeviceInputOutput(audioProfile, AudioDeviceManager.Microphone, inputs, outputs);
            SyncDeviceInputOutput(audioProfile, AudioDeviceManager.LeftHandset, inputs, outputs);
            // Without the extra device enabled, the right handset is left as it is.
            if (audioProfile.ExtraDeviceEnabled)
                SyncDeviceInputOutput(audioProfile, AudioDeviceManager.RightHandset, inputs, outputs);

            // Step 2: Check exclusivity
            _deviceExclusivityService.CheckExclusiveDevice();

            // Named does NOT validate use default mic/speaker if current one not available
        }
    }
}
