/*
 * Decides whether audio exclusive mode is on by combining a user preference with the device's
 * reported result, and adjusts audio device assignments when the mode changes. OnSetAudioDevices
 * and OnLogOff both go through UpdateExclusiveMode. It recomputes ExclusiveMode and, only when the
 * value flips, calls CheckExclusiveDevice and raises DeviceExclusivityChanged.
 * CheckExclusiveDevice clears handset outputs that share the microphone's output and moves the
 * click-to-call default off the microphone. RegisterAudioDeviceManager must run before a mode
 * change reaches CheckExclusiveDevice, because _audioDeviceManager starts null.
 */
using System;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.ProductType;
using DrameNix.Common.Components.UserPreferences;
using Prism.Mvvm;

namespace DrameNix.Common.Components.Audio
{
    public class DeviceExclusivityService : BindableBase, IDeviceExclusivityService
    {
        /// <summary>
        /// Whether device is set to exclusive mode successfully.
        /// </summary>
        private bool? _deviceExclusiveModeSuccess;

        /// <summary>
        /// Whether device is set in user preference.
        /// </summary>
        private bool _exclusiveModeSetInUserPref;

        /// <summary>
        /// Whether exclusive mode will be enabled.
        /// </summary>
        private bool _exclusiveMode;

        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ITraderProductTypeService _productTypeService;
        private readonly IDispatcherProvider _dispatcherProvider;
        /// <summary>
        /// Not readonly because RegisterAudioDeviceManager assigns it after construction.
        /// </summary>
        private IAudioDeviceManager _audioDeviceManager;

        public DeviceExclusivityService(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService, ITraderProductTypeService productTypeService, IDispatcherProvider dispatcherProvider)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _productTypeService = productTypeService;
            _dispatcherProvider = dispatcherProvider;
        }

        public bool ExclusiveMode
        {
            get { return _exclusiveMode; }
            // Prism's SetProperty raises PropertyChanged only when the value actually differs.
            private set { SetProperty(ref _exclusiveMode, value); }
        }

        public event Action<DeviceExclusivityChangedEventArgs> DeviceExclusivityChanged;
        public event Action<DeviceErrorStateChangedEventArgs> DeviceErrorStateChanged;

        public void OnSetAudioDevices(bool? exclusiveModeSuccess)
        {
            // Routes the whole update through the dispatcher, so the property notification and
            // both events are raised from there.
            _dispatcherProvider.Dispatcher.Invoke(() =>
            {
                // update exclusive status.
                UpdateExclusiveMode(exclusiveModeSuccess);

                if (exclusiveModeSuccess == false)
                {
                    _logService.Error("Failed to get Exclusive Mode");
                }

                // No error event is raised when the device result is null; Error is true only when
                // the device reported false.
                if (_deviceExclusiveModeSuccess != null)
                {
                    DeviceErrorStateChanged?.Invoke(new DeviceErrorStateChangedEventArgs { Error = !_deviceExclusiveModeSuccess.Value });
                }
            });
        }

        public void CheckExclusiveDevice()
        {
            IAudioProfile audioProfile = _audioDeviceManager.AudioProfileService.AudioProfileStore.SelectedAudioProfile;

            if (audioProfile == null)
            {
                return;
            }

            // Holds true when the profile was not custom on entry; together with IsCustom at the
            // end, it limits the save block to that case.
            bool wasCustom = !audioProfile.IsCustom;

            // Returns early while exclusive mode is off, so turning the mode off leaves the device
            // assignments unchanged.
            if (!ExclusiveMode || _audioDeviceManager.Microphone == null)
            {
                return;
            }

            // if the microphone is in exclusive mode.
            if (_audioDeviceManager.Microphone.Output != null)
            {
                // check if LHS is conflicting with microphone.
                if (_audioDeviceManager.LeftHandset != null && Equals(_audioDeviceManager.LeftHandset.Output, _audioDeviceManager.Microphone.Output))
                {
                    // Each of the three adjustments calls UpdateCustomProfile first when the
                    // profile is not custom, because any one of them may be the first change.
                    if (!audioProfile.IsCustom)
                    {
                        _audioDeviceManager.AudioProfileService.AudioProfileStore.UpdateCustomProfile(audioProfile);
                    }

                    _audioDeviceManager.LeftHandset.Output = null;
                }

                // check if RHS is conflicting with microphone.
                if (_audioDeviceManager.EnableExtraDevice && _audioDeviceManager.RightHandset != null && Equals(_audioDeviceManager.RightHandset.Output, _audioDeviceManager.Microphone.Output))
                {
                    if (!audioProfile.IsCustom)
                    {
                        _audioDeviceManager.AudioProfileService.AudioProfileStore.UpdateCustomProfile(audioProfile);
                    }
                    _audioDeviceManager.RightHandset.Output = null;
                }
            }

            // check for the case where outgoing call is set to microphone-only mode.
            if (_audioDeviceManager.GetDefaultDevice(CallType.NonSelective) == AudioDeviceTarget.Microphone)
            {
                if (!audioProfile.IsCustom)
                {
                    _audioDeviceManager.AudioProfileService.AudioProfileStore.UpdateCustomProfile(audioProfile);
                }

                // Microphone is non-null here because of the early return above. The default moves
                // to the left handset, then to the right handset only when EnableExtraDevice is
                // set, and otherwise DefaultPbxDevice is reset to -1.
                _audioDeviceManager.Microphone.IsClickToCallDefault = false;
                if (_audioDeviceManager.LeftHandset?.Output != null)
                {
                    _audioDeviceManager.LeftHandset.IsClickToCallDefault = true;
                }
                else if (_audioDeviceManager.EnableExtraDevice && _audioDeviceManager.RightHandset?.Output != null)
                {
                    _audioDeviceManager.RightHandset.IsClickToCallDefault = true;
                }
                else
                {
                    // in this case E-PBX mic will be set by default - necessitating resetting it.
                    audioProfile.DefaultPbxDevice = -1;
                }
            }

            // Dirty check, auto-save and notification run only when the profile started non-custom
            // and ended custom.
            if (wasCustom && audioProfile.IsCustom)
            {
                _audioDeviceManager.AudioProfileService.AudioProfileStore.CheckIfDirty();
                _audioDeviceManager.AudioProfileService.AudioProfileStore.AutoSave();
                _audioDeviceManager.AudioProfileService.AudioProfileStore.NotifyExclusiveModeChange();
            }
        }

        public void RegisterAudioDeviceManager(IAudioDeviceManager audioDeviceManager)
        {
            _audioDeviceManager = audioDeviceManager;
        }

        /// <summary>
        /// Passing null with the reset flag forces ExclusiveMode to false; if it was on, the change
        /// event fires with false.
        /// </summary>
        public void OnLogOff()
        {
            // reset state
            UpdateExclusiveMode(deviceExclusiveModeSuccess: null, resetUserPrefSettingInternally: true);
        }

        /// <summary>
        /// For example, OutputDeviceWasapi == 1, a product type that allows updates and a result of
        /// true turn the mode on; a null or false result, or either preference condition failing,
        /// turns it off.
        /// </summary>
        private void UpdateExclusiveMode(bool? deviceExclusiveModeSuccess, bool resetUserPrefSettingInternally = false)
        {
            var wasExclusive = ExclusiveMode;
            _exclusiveModeSetInUserPref = !resetUserPrefSettingInternally
                && _userPreferenceCacheService.AudioSpkr.OutputDeviceWasapi == 1
                && _productTypeService.CurrentProductType.AllowUpdateExclusiveMode;
            _deviceExclusiveModeSuccess = deviceExclusiveModeSuccess;

            ExclusiveMode = _exclusiveModeSetInUserPref && _deviceExclusiveModeSuccess == true;

            if (ExclusiveMode != wasExclusive)
            {
                var operation = resetUserPrefSettingInternally ? $"reset internally to" : $"changed";
                _logService.Info($"Exclusive mode {operation} to {ExclusiveMode}");

                // Devices are adjusted before the event is raised, so listeners see the corrected
                // assignments.
                CheckExclusiveDevice();
                DeviceExclusivityChanged?.Invoke(new DeviceExclusivityChangedEventArgs { ExclusiveModeOn = ExclusiveMode });
            }
        }
    }
}
