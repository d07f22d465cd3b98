using System;
using System.Collections.Generic;
using System.Linq;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Extensions;
using Prism.Ioc;

namespace QuabeVia.Components.Settings.AudioDeviceProfile
{
    public class AudioProfileService : IAudioProfileService
    {
        private readonly IAudioProfileStrategy _customStrategy;
        private readonly IAudioProfileStrategy _namedAudioProfileStrategy;
        private readonly IAudioProfileStore _audioProfileStore;
        private readonly ILogService _logService;
        private readonly IAudioService _audioService;
        private readonly Lazy<IAudioDeviceManager> _audioDeviceManager;
        private readonly IDeviceExclusivityService _deviceExclusivityService;
        private readonly INotificationService _notificationService;

        public AudioProfileService(IVdiModeService vdiModeService, IApplicationSettingsCacheService applicationSettingsCacheService,
            IAudioProfileStore audioProfileStore, ILogService logService, IAudioControl audioControl, IAudioService audioService,
            IUserPreferenceCacheService userPreferenceCacheService, IUserInfoCacheService userInfoCacheService,
            IContainerProvider container, ICloudHubService cloudHubService,
            ITaskFactory taskFactory, IGatewayService gatewayService, IDeviceExclusivityService deviceExclusivityService, INotificationService notificationService, Lazy<IAudioDeviceManager> audioDeviceManager)
        {
            // Both strategies get this service instance, so they can call back into it while it is
            // still being constructed; only the fields assigned below are ready at that point.
            _customStrategy = new CustomAudioProfileStrategy(logService, applicationSettingsCacheService, audioControl, audioService,
                userPreferenceCacheService, userInfoCacheService, container, cloudHubService, vdiModeService, taskFactory, gatewayService, this, deviceExclusivityService);

            _namedAudioProfileStrategy = new NamedAudioProfileStrategy(logService, applicationSettingsCacheService, audioControl, audioService,
                userPreferenceCacheService, userInfoCacheService, container, cloudHubService, vdiModeService, taskFactory, gatewayService, this, deviceExclusivityService);
            _audioProfileStore = audioProfileStore;
            _logService = logService;
            _audioService = audioService;
            _deviceExclusivityService = deviceExclusivityService;
            _notificationService = notificationService;
            _audioDeviceManager = audioDeviceManager;
        }

        public bool IsViewOpen { get; set; }

        public IAudioProfileStore AudioProfileStore => _audioProfileStore;

        public void Login()
        {
            _audioProfileStore.Login();
            // The handler is attached only after the store has logged in, and LogOff removes it;
            // calling Login twice without LogOff attaches it twice, so every selection change
            // would run twice.
            _audioProfileStore.OnSelectedProfileChanged += OnSelectedProfileUpdated;
        }

        /// <summary>
        /// This method will be invoked when audio wizard view was closed.
        /// if selected profile is not custom, and any audio device is disconnected while audio wizard was open
        /// then selected profile is saved to store and use those properties to sync audio item
        /// There are two reasons to perform this action
        /// As we automatically invoke HandleUsbEventChange when any audio device is disconnected.
        /// So, when audio wizard is close, saved settings on store will always have UnAvailableDevices property initialized
        /// which will set to custom mode and selected custom. it makes loading issue.
        /// so to avoid it. we are storing latest custom setting before closing audio wizard
        /// </summary>
        public void OnAudioWizardClosed(IAudioDeviceManager audioDeviceManager)
        {
            var audioProfile = AudioProfileStore.SelectedAudioProfile;
            if (!audioProfile.IsCustom)
            {
                // The right handset counts only when the profile has the extra device enabled, so
                // an unusable right handset on a single-handset profile does not push the profile
                // into custom.
                var isAudioDeviceChanged = audioDeviceManager.Microphone.IsUsable == DeviceUsableMode.NotUsable ||
                                           audioDeviceManager.LeftHandset.IsUsable == DeviceUsableMode.NotUsable ||
                                           (audioProfile.ExtraDeviceEnabled && audioDeviceManager.RightHandset.IsUsable == DeviceUsableMode.NotUsable);
                if (isAudioDeviceChanged || AudioProfileStore.IsDirty)
                {
                    // The named profile is copied into custom before the items are synced, so the
                    // sync works on the custom copy that HandleUsbEventChange would otherwise have
                    // made.
                    AudioProfileStore.UpdateCustomProfile(audioProfile);
                    _customStrategy.SyncAudioItem(audioProfile, audioDeviceManager.InputDevices, audioDeviceManager.OutputDevices, audioDeviceManager.Microphone);
                    _customStrategy.SyncAudioItem(audioProfile, audioDeviceManager.InputDevices, audioDeviceManager.OutputDevices, audioDeviceManager.LeftHandset);
                    if (audioProfile.ExtraDeviceEnabled)
                    {
                        _customStrategy.SyncAudioItem(audioProfile, audioDeviceManager.InputDevices, audioDeviceManager.OutputDevices, audioDeviceManager.RightHandset);
                    }
                }
            }
            // The store is saved on every close, even when nothing above changed.
            _audioProfileStore.Save();
            AudioProfileStore.LogAudioProfile(audioProfile, "Audio setting view closed");
        }

        /// <summary>
        /// This method will be invoked when user selects any profile other then what is saved on selectedProfile
        /// whenever selectedAudioProfile property is changed in audioProfileStore
        /// first initialize all default device related properties in audioDeviceManager service and call given strategies selectedProfileUpdate method
        /// this method is invoked from here whenever combo selection is changed.
        /// custom strategy only pass on current values if profile is switching from named to custom.
        /// named profile strategy will always update values.
        /// once updated, it will save and switch mode accordingly.
        /// and check if wizard is open, then give notification and leave.
        /// if profile is not switch and wizard is close, then store.save() will be invoked from HandleUsbEventChange immediately after.
        /// servemode default APPN 1017 and dailer default to same. server mode and custom mode is taken care of in windowsAdapter property
        ///  </summary>
        private void OnSelectedProfileUpdated()
        {
            var audioDeviceManager = _audioDeviceManager.Value;
            var audioProfile = AudioProfileStore.SelectedAudioProfile;
            var profileStrategy = audioProfile.IsCustom ? _customStrategy : _namedAudioProfileStrategy;
            // Per-call-type default devices must be on the device manager before the strategy
            // runs, because the strategy may read them while it applies the profile.
            audioDeviceManager.PbxDefaultDevice = (AudioDeviceTarget)audioProfile.DefaultPbxDevice;
            audioDeviceManager.ShoutDownDefaultDevice = (AudioDeviceTarget)audioProfile.DefaultShoutDownDevice;
            audioDeviceManager.RingDownDefaultDevice = (AudioDeviceTarget)audioProfile.DefaultRingDownDevice;
            audioDeviceManager.IntercomDefaultDevice = (AudioDeviceTarget)audioProfile.DefaultIntercomDevice;
            audioDeviceManager.CloudDialToneDefaultDevice = (AudioDeviceTarget)audioProfile.DefaultCloudDialToneDevice;
            audioDeviceManager.TvAudioDefaultDevice = (AudioDeviceTarget)audioProfile.DefaultTvAudioDevice;
            audioDeviceManager.HootDefaultDevice = (AudioDeviceTarget)audioProfile.DefaultHootDevice;
            // The strategy runs before the ringer and incoming devices are resolved, so those
            // settings are read after the strategy has updated the profile.
            profileStrategy.SelectedProfileChanged(audioProfile, audioDeviceManager.InputDevices, audioDeviceManager.OutputDevices);
            var notificationDevice = GetNotificationDevice(audioProfile);
            var incomingDevice = GetShoutIncomingCallDevice(audioProfile);
            var hootIncomingCallDevice = GetHootIncomingCallDevice(audioProfile);
            // The resolved targets are written back so that a -1 or Unknown value stored in the
            // profile is saved as Microphone from now on.
            audioProfile.RingerLogicalDevice = (int)notificationDevice;
            audioProfile.IncomingCallDevice = (int)incomingDevice;
            audioProfile.IncomingHootDevice = (int)hootIncomingCallDevice;

            audioDeviceManager.InitializeNotificationAndIncomingCallDevice(notificationDevice, incomingDevice, hootIncomingCallDevice);
            // Exclusivity is checked only after every device and notification target is assigned;
            // checking earlier would look at a half-applied profile.
            _deviceExclusivityService.CheckExclusiveDevice();
            // Dirty state is recomputed before AutoSave so that AutoSave sees whether this change
            // differs from what is stored.
            _audioProfileStore.CheckIfDirty();
            _audioProfileStore.AutoSave();

            if (!audioProfile.IsCustom)
            {
                // For a named profile a success notice is shown only when every device it names is
                // present; otherwise only a KPI log is written, and the user sees no error here.
                if (_audioProfileStore.CheckIfAllDevicesAvailable(_audioProfileStore.SelectedAudioProfile, audioDeviceManager.InputDevices, audioDeviceManager.OutputDevices))
                {
                    _audioProfileStore.NotifyAudioProfileSuccess("Audio Profile successfully set");
                    _logService.Kpi("User set Audio Profile. All Devices available");
                }
                else
                {
                    _logService.Kpi("User set Audio Profile. All Devices are not available");
                }
            }
            AudioProfileStore.LogAudioProfile(audioProfile, "Changing selected profile by user");
        }

        /// <summary>
        /// This method is used to initialize audio profile service, and creates selected profile.
        /// strategy will be based on IsCustom property is set to false or true
        /// this method is invoked from initialize audio method from VoiceViewModel
        /// method starts with login where audioprofile store is created.
        /// all inputs and outputs are passed to initialize to check if device is available for selected profile
        /// as we are storing all device settings in selected profile which are also saved on store audioprofile.
        /// as this method is invoked from login along with trader, on trader boot this method will initialize default device settings
        /// on trader login, selected profile will be used to send commands to controller for all set devices (input, output, default device)
        /// which is also taken care incase of VdiMode by strategy for each method used to initialize.
        /// </summary>
        public SyncResult Initialize(IAudioDeviceManager audioDeviceManager, IList<IWindowAudioDeviceAdapter> inputDevices, IList<IWindowAudioDeviceAdapter> outputDevices)
        {
            _customStrategy.Init(this, audioDeviceManager);
            _namedAudioProfileStrategy.Init(this, audioDeviceManager);
            return InitializeDevices(audioDeviceManager, inputDevices, outputDevices);
        }
        public SyncResult InitializeDevices(IAudioDeviceManager audioDeviceManager, IList<IWindowAudioDeviceAdapter> inputDevices, IList<IWindowAudioDeviceAdapter> outputDevices)
        {
            var syncResult = SyncResult.None;
            // Custom profiles are left out here and only reached through the fallback below, so a
            // usable named profile is always preferred over custom.
            var profiles = _audioProfileStore.AudioProfiles.Where(p => !p.IsCustom && _audioProfileStore.CheckIfAllDevicesAvailable(p, inputDevices, outputDevices)).ToList();
            if (profiles.Any())
            {
                // Among named profiles whose devices are all present, the one chosen before wins;
                // otherwise the first such profile. If no named profile is fully available, the
                // custom profile is used, so login never ends without a selection.
                _audioProfileStore.InitSelectedAudioProfile(profiles.FirstOrDefault(m=>m.Id == _audioProfileStore.PreviousSelectedGuid) ?? profiles.First());
            }
            else
            {
                _audioProfileStore.InitSelectedAudioProfile(_audioProfileStore.CustomProfile);
            }

            var audioProfile = _audioProfileStore.SelectedAudioProfile;
            var profileStrategy = _audioProfileStore.SelectedAudioProfile.IsCustom ? _customStrategy : _namedAudioProfileStrategy;
            audioDeviceManager.PbxDefaultDevice = (AudioDeviceTarget) audioProfile.DefaultPbxDevice;
            audioDeviceManager.ShoutDownDefaultDevice = (AudioDeviceTarget) audioProfile.DefaultShoutDownDevice;
            audioDeviceManager.RingDownDefaultDevice = (AudioDeviceTarget) audioProfile.DefaultRingDownDevice;
            audioDeviceManager.IntercomDefaultDevice = (AudioDeviceTarget) audioProfile.DefaultIntercomDevice;
            audioDeviceManager.CloudDialToneDefaultDevice = (AudioDeviceTarget) audioProfile.DefaultCloudDialToneDevice;
            audioDeviceManager.TvAudioDefaultDevice = (AudioDeviceTarget) audioProfile.DefaultTvAudioDevice;
            audioDeviceManager.HootDefaultDevice = (AudioDeviceTarget) audioProfile.DefaultHootDevice;


            audioDeviceManager.Microphone = profileStrategy.CreateAudioItem(audioProfile, AudioDeviceTarget.Microphone, inputDevices, outputDevices, audioDeviceManager.Microphone, ref syncResult);
            audioDeviceManager.LeftHandset = profileStrategy.CreateAudioItem(audioProfile, AudioDeviceTarget.LeftHandset, inputDevices, outputDevices, audioDeviceManager.LeftHandset, ref syncResult);
            // The right handset is always created, even when the extra device is disabled; the
            // strategy fills it from the stored profile.
            audioDeviceManager.RightHandset = profileStrategy.CreateAudioItem(audioProfile, AudioDeviceTarget.RightHandset, inputDevices, outputDevices, audioDeviceManager.RightHandset, ref syncResult);//if extra device is disabled, profileStrategy will always return right handset with correct selected device. as we get right from audio profile from store.
            var notificationDevice = GetNotificationDevice(audioProfile);
            var incomingDevice = GetShoutIncomingCallDevice(audioProfile);
            var hootIncomingDevice = GetHootIncomingCallDevice(audioProfile);
            audioProfile.RingerLogicalDevice = (int) notificationDevice;
            audioProfile.IncomingCallDevice = (int) incomingDevice;
            audioProfile.IncomingHootDevice = (int) hootIncomingDevice;
            audioDeviceManager.InitializeNotificationAndIncomingCallDevice(notificationDevice, incomingDevice, hootIncomingDevice);

            // This must stay after all three audio items and the notification targets are set,
            // since the check reads their final devices.
            _deviceExclusivityService.CheckExclusiveDevice();//checkExclusiveDevice properties after audio profile.

            // The profile is saved before the shoutdown and handset refreshes, so those refreshes
            // run against the stored selection.
            _audioProfileStore.Save();
            AudioProfileStore.LogAudioProfile(_audioProfileStore.SelectedAudioProfile, "Trader login initialize audio profile");
            _audioService.RefreshShoutdownPrimary();
            _audioService.RefreshDeviceLeft();
            _audioService.RefreshDeviceRight();
            return syncResult;
        }

        public void SyncAudioItem(IAudioItem item, IList<IWindowAudioDeviceAdapter> inputDevices, IList<IWindowAudioDeviceAdapter> outputDevices)
        {
            var audioProfile = _audioProfileStore.SelectedAudioProfile;
            var profileStrategy = audioProfile.IsCustom ? _customStrategy : _namedAudioProfileStrategy;
            profileStrategy.SyncAudioItem(audioProfile, inputDevices, outputDevices, item);
        }

        public void HandleUsbEventChange(IAudioProfile audioProfile, IAudioDeviceManager audioDeviceManager, IList<IWindowAudioDeviceAdapter> inputs, IList<IWindowAudioDeviceAdapter> outputs)
        {
            var profileStrategy = audioProfile.IsCustom ? _customStrategy : _namedAudioProfileStrategy;
            // The profile passed in gets its own strategy's USB handling first; after that only
            // the store's selected profile decides whether to fall back to custom, even when the
            // two are different profiles.
            profileStrategy.HandleUsbEventChange(audioProfile, inputs, outputs);
            var selectedProfile = _audioProfileStore.SelectedAudioProfile;
            if (!selectedProfile.IsCustom)
            {
                if (!_audioProfileStore.CheckIfAllDevicesAvailable(selectedProfile, inputs, outputs))
                {
                    // While the wizard is open the switch to custom is put off;
                    // OnAudioWizardClosed does it instead, so the profile shown does not change
                    // under the user.
                    if (!IsViewOpen)
                    {
                        //setting custom mode and selecting it.
                        AudioProfileStore.UpdateCustomProfile(selectedProfile);
                        _customStrategy.SyncAudioItem(selectedProfile, inputs, outputs, audioDeviceManager.Microphone);
                        _customStrategy.SyncAudioItem(selectedProfile, inputs, outputs, audioDeviceManager.LeftHandset);
                        if (selectedProfile.ExtraDeviceEnabled)
                        {
                            _customStrategy.SyncAudioItem(selectedProfile, inputs, outputs, audioDeviceManager.RightHandset);
                        }
                        _deviceExclusivityService.CheckExclusiveDevice();
                    }
                    _audioProfileStore.CheckIfDirty();
                    _audioProfileStore.AutoSave();
                    AudioProfileStore.LogAudioProfile(AudioProfileStore.SelectedAudioProfile, "USB device change event fired");
                    // The cloud hub setup is rechecked only when a selected named profile has lost
                    // a device; a custom profile or one with all devices present skips this.
                    _audioDeviceManager.Value.CheckCloudHubSetup(inputs, outputs);
                }
            }
        }

        public void LogOff()
        {
            _audioProfileStore.OnSelectedProfileChanged -= OnSelectedProfileUpdated;
        }

        private AudioDeviceTarget GetNotificationDevice(IAudioProfile profile)
        {
            var device = AudioDeviceTarget.Unknown;
            // -1 and Unknown both mean "not chosen", and both resolve to Microphone, so this never
            // returns Unknown. A null profile also yields Microphone.
            if (profile != null && profile.RingerLogicalDevice != -1)
            {
                device = (AudioDeviceTarget)profile.RingerLogicalDevice;
            }

            // If the device hasn't been chosen yet for some reason
            if (device == AudioDeviceTarget.Unknown)
            {
                device = AudioDeviceTarget.Microphone;
            }

            return device;
        }

        public void SetC9Devices(IAudioDeviceManager audioDeviceManager, IDictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter> c9Inputs, IDictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter> c9Outputs)
        {
            var selectedProfile = AudioProfileStore.SelectedAudioProfile;
            // Restoring vendor devices always leaves a custom profile, because a named profile is
            // first copied into custom.
            if (!selectedProfile.IsCustom)
            {
                AudioProfileStore.UpdateCustomProfile(selectedProfile);
            }
            if (c9Inputs.TryGetValue(AudioDeviceTarget.Microphone, out var microphone))
            {
                // The mic's default output is checked before its input is swapped, while the item
                // still holds its earlier devices.
                _customStrategy.CheckDefaultForMicOutput(audioDeviceManager.OutputDevices, audioDeviceManager.Microphone);
                audioDeviceManager.Microphone.Input = microphone;
                audioDeviceManager.Microphone.AllowBoost = true;
                // Restored vendor mic settings are fixed: mic level 100 with boost level 3, and
                // each handset mic at 30. Outputs keep their levels.
                audioDeviceManager.Microphone.MicLevel = 100;
                audioDeviceManager.Microphone.BoostLevel = 3;
            }
            if (c9Inputs.TryGetValue(AudioDeviceTarget.LeftHandset, out var leftHandsetDevice))
            {
                audioDeviceManager.LeftHandset.Input = leftHandsetDevice;
                audioDeviceManager.LeftHandset.MicLevel = 30;
            }
            if (c9Outputs.TryGetValue(AudioDeviceTarget.LeftHandset, out var leftHandsetOutputDeviceMicTrue))
            {
                audioDeviceManager.LeftHandset.Output = leftHandsetOutputDeviceMicTrue;
            }
            if (c9Inputs.TryGetValue(AudioDeviceTarget.RightHandset, out var rightHandsetDevice))
            {
                audioDeviceManager.RightHandset.Input = rightHandsetDevice;
                audioDeviceManager.RightHandset.MicLevel = 30;
            }
            if (c9Outputs.TryGetValue(AudioDeviceTarget.RightHandset, out var rightHandsetOutputDevice))
            {
                audioDeviceManager.RightHandset.Output = rightHandsetOutputDevice;
            }

            //Ideally, this will never use unknown, however, to prevent disabling notifications, we can set this to mic.
            selectedProfile.RingerLogicalDevice = (int)AudioDeviceTarget.Microphone;
            audioDeviceManager.InitializeNotificationAndIncomingCallDevice((AudioDeviceTarget)selectedProfile.RingerLogicalDevice, (AudioDeviceTarget)selectedProfile.IncomingCallDevice, (AudioDeviceTarget)selectedProfile.IncomingHootDevice);
            _audioProfileStore.CheckIfDirty();
            AudioProfileStore.AutoSave();
            // The return only ends the method early; the partial restore has already been saved
            // above, and only the notice is added.
            if (!audioDeviceManager.AllDevicesSetToC9())
            {
                _notificationService.Publish("DORBEDEX Devices partially restored. Not all DORBEDEX Devices were detected", NotificationLevel.Warning);
                return;
            }
        }
        public void AddNewProfile(string name)
        {
            // The new profile starts from the current selection's settings.
            AudioProfileStore.CreateNewAudioProfile(AudioProfileStore.SelectedAudioProfile, name);
            AudioProfileStore.LogAudioProfile(AudioProfileStore.SelectedAudioProfile, "New audio profile is added");
        }

        public void SaveProfile()
        {
            AudioProfileStore.Save();
            _audioProfileStore.NotifyAudioProfileSuccess("Audio Profile successfully updated");
            _logService.Kpi("Audio Profile Updated");
        }

        public void UpdateSelectedProfileName(string name)
        {
            // A custom profile cannot be renamed; the call silently does nothing.
            if (AudioProfileStore.SelectedAudioProfile.IsCustom)
            {
                return;
            }
            _audioProfileStore.RenameProfile(AudioProfileStore.SelectedAudioProfile, name);
        }

        public void DeleteProfile(IAudioProfile audioProfile, IAudioDeviceManager audioDeviceManager)
        {
            var profileToDeleteName = audioProfile.ProfileName;
            // Profiles are compared by reference. Only deleting the selected profile re-syncs the
            // live devices through the custom strategy, on the assumption that the store then
            // selects custom. The deleted profile's own settings are still what the sync uses.
            if (audioProfile == _audioProfileStore.SelectedAudioProfile)
            {
                _audioProfileStore.DeleteProfile(audioProfile);
                _customStrategy.SyncAudioItem(audioProfile, audioDeviceManager.InputDevices, audioDeviceManager.OutputDevices, audioDeviceManager.Microphone);
                _customStrategy.SyncAudioItem(audioProfile, audioDeviceManager.InputDevices, audioDeviceManager.OutputDevices, audioDeviceManager.LeftHandset);
                // The right handset is synced only when the deleted profile had the extra device
                // enabled.
                if (audioProfile.ExtraDeviceEnabled)
                {
                    _customStrategy.SyncAudioItem(audioProfile, audioDeviceManager.InputDevices, audioDeviceManager.OutputDevices, audioDeviceManager.RightHandset);
                }
                _deviceExclusivityService.CheckExclusiveDevice();
            }
            else
            {
                _audioProfileStore.DeleteProfile(audioProfile);
            }
            // The name is captured before deletion so the log can still mention it; the log
            // records whatever profile is selected after the delete.
            AudioProfileStore.LogAudioProfile(AudioProfileStore.SelectedAudioProfile, "current selected audio profile after deleting " + profileToDeleteName);
        }
        private AudioDeviceTarget GetShoutIncomingCallDevice(IAudioProfile profile)
        {
            var device = AudioDeviceTarget.Unknown;
            // Same rule as the notification device: -1, Unknown or a null profile gives
            // Microphone.
            if (profile != null && profile.IncomingCallDevice != -1)
            {
                device = (AudioDeviceTarget)profile.IncomingCallDevice;
            }

            // If the device hasn't been chosen yet for some reason
            if (device == AudioDeviceTarget.Unknown)
            {
                device = AudioDeviceTarget.Microphone;
            }

            return device;
        }

        private AudioDeviceTarget GetHootIncomingCallDevice(IAudioProfile profile)
        {
            var device = AudioDeviceTarget.Unknown;
            // Same rule for hoot: -1, Unknown or a null profile gives Microphone.
            if (profile != null && profile.IncomingHootDevice != -1)
            {
                device = (AudioDeviceTarget)profile.IncomingHootDevice;
            }

            // If the device hasn't been chosen yet for some reason
            if (device == AudioDeviceTarget.Unknown)
            {
                device = AudioDeviceTarget.Microphone;
            }

            return device;
        }
    }
}
