/*
 * Selects and syncs the audio devices of a custom profile, and when the microphone slot has no
 * usable device it falls back to the default input and output devices. HandleUsbEventChange reacts
 * to a USB device change: it first lets a matching predefined profile take over, otherwise it
 * resyncs the microphone and both handsets, applies the fallback, checks device exclusivity,
 * auto-saves a dirty profile store and, only if some slot's usability changed, refreshes the
 * primary, left and right devices through the audio service. The fallback notification is shown
 * only while the profile view is closed. Most of the device work is done by helpers of the base
 * class.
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
    public class CustomAudioProfileStrategy : AudioProfileStrategyBase, IAudioProfileStrategy
    {
        private readonly IDeviceExclusivityService _deviceExclusivityService;

        public CustomAudioProfileStrategy (
            ILogService logService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IAudioControl audioControl,
            IAudioService audioService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUserInfoCacheService userInfoCacheService,
            IContainerProvider container,
            ICloudHubService cloudHubService,
            IVdiModeService vdiModeService,
            ITaskFactory taskFactory,
            IGatewayService gatewayService,
            IAudioProfileService audioProfileService,
            IDeviceExclusivityService deviceExclusivityService)
            : base(logService, applicationSettingsCacheService, audioControl, audioService, userPreferenceCacheService, userInfoCacheService, container, cloudHubService, vdiModeService, taskFactory, gatewayService, audioProfileService)
        {
            _deviceExclusivityService = deviceExclusivityService;
        }

        /// <summary>
        /// The fallback runs only for the Microphone target; other targets keep the adapters the
        /// profile assigns. syncResult is replaced by the input check's result and then OR'ed with
        /// the output check, so the caller receives the flags of both checks; no notification is
        /// shown here.
        /// </summary>
        public override IAudioItem CreateAudioItem (IAudioProfile audioProfile, AudioDeviceTarget audioDeviceType, IList<IWindowAudioDeviceAdapter> inputs, IList<IWindowAudioDeviceAdapter> outputs, IAudioItem item, ref SyncResult syncResult)
        {
            item = CreatePlainAudioItem(audioDeviceType, item);
            SetAudioAdapters(audioProfile, item, inputs, outputs);

            // Custom validates use default mic/speaker if current one not available (init-time)
            if (audioDeviceType == AudioDeviceTarget.Microphone && item.IsUsable == DeviceUsableMode.NoUsableDevice)
            {
                syncResult = CheckDefaultForMicInput(inputs, item, syncResult);
                syncResult |= CheckDefaultForMicOutput(outputs, item);
            }

            return item;
        }

        public override void HandleUsbEventChange (IAudioProfile audioProfile, IList<IWindowAudioDeviceAdapter> inputs, IList<IWindowAudioDeviceAdapter> outputs)
        {
            // Step 0: Check matched predefined profile
            if (TrySetMatchedProfile(inputs, outputs))
            {
                return;
            }

            // Each slot's usability is captured before syncing so that Step 5 can tell whether
            // anything changed; a null slot gives a null snapshot.
            var previousUsable = AudioDeviceManager.Microphone?.IsUsable;
            var previousLeftHandset = AudioDeviceManager.LeftHandset?.IsUsable;
            var previousRightHandset = AudioDeviceManager.RightHandset?.IsUsable;

            // Step 1: Sync each device profile device to inputs/outputs
            SyncDeviceInputOutput(audioProfile, AudioDeviceManager.Microphone, inputs, outputs);
            // The right handset is synced whatever the profile's ExtraDeviceEnabled flag is,
            // unlike in SelectedProfileChanged.
            SyncDeviceInputOutput(audioProfile, AudioDeviceManager.LeftHandset, inputs, outputs);
            SyncDeviceInputOutput(audioProfile, AudioDeviceManager.RightHandset, inputs, outputs);

            // Step 2: If microphone unavailable, fall back to default mic/speaker
            if (AudioDeviceManager.Microphone?.IsUsable == DeviceUsableMode.NoUsableDevice)
            {
                // Starts from NoAudioChange so the notification reflects only what the two
                // fallback checks report.
                var syncResult = SyncResult.NoAudioChange;
                syncResult = CheckDefaultForMicInput(inputs, AudioDeviceManager.Microphone, syncResult);
                syncResult |= CheckDefaultForMicOutput(outputs, AudioDeviceManager.Microphone, syncResult);

                // While the profile view is open, no notification is displayed.
                if (!AudioProfileService.IsViewOpen)
                {
                    AudioDeviceManager.DisplaySyncResultNotification(syncResult);
                }
            }

            // Step 3: Check exclusivity
            _deviceExclusivityService.CheckExclusiveDevice();

            // Step 4: Auto-save if dirty
            if (AudioProfileService.AudioProfileStore.IsDirty)
            {
                // Only a dirty store is saved, so a USB event that left the profile unchanged
                // causes no write.
                AudioProfileService.AudioProfileStore.AutoSave();
            }

            // Step 5: Refresh gateway only if at least one availability status changed
            bool availabilityChanged =
                previousUsable != AudioDeviceManager.Microphone?.IsUsable
                || previousLeftHandset != AudioDeviceManager.LeftHandset?.IsUsable
                || previousRightHandset != AudioDeviceManager.RightHandset?.IsUsable;

            // The nullable values are compared directly, so a slot going from null to a value, or
            // from one usability mode to another, counts as a change; a microphone going from
            // usable to NoUsableDevice triggers all three refreshes.
            if (availabilityChanged)
            {
                AudioService.RefreshShoutdownPrimary();
                AudioService.RefreshDeviceLeft();
                AudioService.RefreshDeviceRight();
            }
        }

        public override void SyncAudioItem (IAudioProfile audioProfile, IList<IWindowAudioDeviceAdapter> inputs, IList<IWindowAudioDeviceAdapter> outputs, IAudioItem item)
        {
            // The item returned by CreatePlainAudioItem replaces the parameter, so the sync and
            // the fallback below work on that returned item.
            item = CreatePlainAudioItem(item.DeviceDestination, item);
            SyncDeviceInputOutput(audioProfile, item, inputs, outputs);

            // Custom validates use default mic/speaker if current one not available
            if (item.DeviceDestination == AudioDeviceTarget.Microphone && item.IsUsable == DeviceUsableMode.NoUsableDevice)
            {
                var syncResult = SyncResult.NoAudioChange;
                syncResult = CheckDefaultForMicInput(inputs, item, syncResult);
                syncResult |= CheckDefaultForMicOutput(outputs, item, syncResult);

                if (!AudioProfileService.IsViewOpen)
                {
                    AudioDeviceManager.DisplaySyncResultNotification(syncResult);
                }
            }
        }

        /// <summary>
        /// Applies a newly selected profile to the slots, the right handset only when the profile
        /// enables the extra device. The fallback results are discarded here, so no notification is
        /// shown.
        /// </summary>
        public override void SelectedProfileChanged (IAudioProfile selectedAudioProfile, System.Collections.ObjectModel.ObservableCollection<IWindowAudioDeviceAdapter> inputDevices, System.Collections.ObjectModel.ObservableCollection<IWindowAudioDeviceAdapter> outputDevices)
        {
            SetAudioAdapters(selectedAudioProfile, AudioDeviceManager.Microphone, inputDevices, outputDevices);
            SetAudioAdapters(selectedAudioProfile, AudioDeviceManager.LeftHandset, inputDevices, outputDevices);
            if (selectedAudioProfile.ExtraDeviceEnabled)
            {
                SetAudioAdapters(selectedAudioProfile, AudioDeviceManager.RightHandset, inputDevices, outputDevices);
            }

            if (AudioDeviceManager.Microphone?.IsUsable == DeviceUsableMode.NoUsableDevice)
            {
                CheckDefaultForMicInput(inputDevices, AudioDeviceManager.Microphone);
                CheckDefaultForMicOutput(outputDevices, AudioDeviceManager.Microphone);
            }
        }
    }
}
