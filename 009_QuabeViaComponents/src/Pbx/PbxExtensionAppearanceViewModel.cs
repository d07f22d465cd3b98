/*
 * View model for one line appearance, that is one instance button, of a PBX extension. It routes
 * presses to the PBX manager, tracks the call's privacy and activity state, and manages ring
 * volume and appearance volume. The AppearanceVolume setter writes to the shared extension, copies
 * the value to sibling appearances through UpdateAppearanceVolume, and feeds a 5-second throttle
 * that saves the extension once changes pause. Ring volume is edited in RingVolumeBuffer and
 * written only by SaveVolume, which rolls back on failure. RefreshState recomputes the state after
 * call changes and tells the pagination manager and button store only when a value changes.
 */
using C9RemoteContracts.Components.GamePlan;
using DrameNix.Common;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Pbx;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using MineTra.Contracts;
using DalbeDex.Common;
using DalbeDex.Common.Components.CallManager;
using ILogService = C9Logging.Contracts.ILogService;


namespace QuabeVia.Components.Pbx
{
    public class PbxExtensionAppearanceViewModel : PbxDialPadViewModelBase, IPbxExtensionAppearanceViewModel
    {
        private readonly ILogService _logService;
        private readonly IDialogService _dialogService;
        private readonly IRingtoneService _ringtoneService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly INotificationService _notificationService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly IPaginationFloatManager _paginationFloatManager;
        /// <summary>
        /// Feeds the volume-save throttle and is disposed in Dispose.
        /// </summary>
        private readonly Subject<int> _volumeChangedObservable = new Subject<int>();
        /// <summary>
        /// Holds the readiness seen by the last refresh, so NotifyCallWellReady fires only when it
        /// changes from false to true.
        /// </summary>
        private bool _isCurrentCallModelReadyForWell;
        /// <summary>
        /// Holds the activity eligibility from the last refresh, so SetItem is called only when it
        /// changes.
        /// </summary>
        private bool _previousCanAddIntoActivity = false;

        private int _instanceId;
        /// <summary>
        /// The pending ring volume, set by the mute and max commands. It stays apart from the
        /// stored RingVolume until SaveVolume runs.
        /// </summary>
        private int _ringVolumeBuffer;
        private int _appearanceVolume;
        private bool _deviceNotified;
        private readonly IDisposable _volumeThrottle;

        public PbxExtensionAppearanceViewModel
            (
                ILogService logService,
                IPbxManager pbxManager,
                IButtonStore buttonStore,
                IPbxExtensionViewModel extensionViewModel,
                IDialogService dialogService,
                IRingtoneService ringtoneService,
                IUserPreferenceCacheService userPreferenceCacheService,
                INotificationService notificationService,
                int instance,
                IExtensionInfoCacheService extensionInfoCacheService,
                IPaginationFloatManager paginationFloatManager,
                IPbxStartManager pbxStartManager,
                IUIClickModeService uiClickModeService)
            :
                base(pbxManager, buttonStore, uiClickModeService)
        {
            _logService = logService;
            _dialogService = dialogService;
            _ringtoneService = ringtoneService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _notificationService = notificationService;
            ExtensionViewModel = extensionViewModel;
            InstanceId = instance;
            PbxStartManager = pbxStartManager;
            _extensionInfoCacheService = extensionInfoCacheService;
            _paginationFloatManager = paginationFloatManager;

            // The buffer starts equal to the stored value, so SaveVolume does nothing until the
            // buffer is edited.
            RingVolumeBuffer = extensionViewModel.Extension.RingVolume;
            _appearanceVolume = extensionViewModel.Extension.Volume;

            // Button invocations of this appearance go to Connect.
            InvokeAction = Connect;

            MuteRingVolume = new DelegateCommand(() =>
            {
                RingVolumeBuffer = 0;
            });

            MaxRingVolume = new DelegateCommand(() =>
            {
                RingVolumeBuffer = 100;
            });

            ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);
            SaveVolumeCommand = new DelegateCommand(() =>
            {
                SaveVolume();
            });

            // Only the last value after 5 seconds without change causes a save. The lambda ignores
            // vol and sends the whole extension through ToDto. A failure is only logged and is not
            // rolled back, unlike in SaveVolume.
            _volumeThrottle = _volumeChangedObservable
                .Throttle(TimeSpan.FromMilliseconds(5000))
                .Subscribe(async vol =>
                {
                    var success = await _extensionInfoCacheService.UpdateExtensionAsync(new System.Collections.Generic.List<DrariRia.Dto.ExtensionInfo>() { ExtensionViewModel.Extension.ToDto() });
                    if (!success)
                    {
                        _logService.Error($"Failed to update volume on appearance '{C9RefNum}'");
                    }
                });
        }

        public ICommand MuteRingVolume { get; }

        public ICommand MaxRingVolume { get; }

        public ICommand ShowAdvancedSettingsCommand { get; }

        public ICommand SaveVolumeCommand { get; }

        public IPbxExtensionViewModel ExtensionViewModel { get; }

        public bool DeviceNotified
        {
            get { return _deviceNotified; }
            set { SetProperty(ref _deviceNotified, value); }
        }

        /// <summary>
        /// Duplicate line appearance button index
        /// </summary>
        public int InstanceId
        {
            get { return _instanceId; }
            set { SetProperty(ref _instanceId, value); }
        }

        public IPbxStartManager PbxStartManager { get; }

        public int RingVolumeBuffer
        {
            get { return _ringVolumeBuffer; }
            set { SetProperty(ref _ringVolumeBuffer, value); }
        }

        public int AppearanceVolume
        {
            get { return _appearanceVolume; }
            set
            {
                // SetProperty returns false for an unchanged value, so setting the same volume
                // again writes, copies and saves nothing.
                if (SetProperty(ref _appearanceVolume, value))
                {
                    ExtensionViewModel.Extension.Volume = _appearanceVolume;
                    // This appearance is skipped by its C9RefNum. The siblings take the value
                    // through UpdateAppearanceVolume, which does not feed the throttle, so one
                    // change causes one save.
                    foreach (var appearance in ExtensionViewModel.Appearances.Where(a => a.C9RefNum != C9RefNum))
                    {
                        appearance.UpdateAppearanceVolume(ExtensionViewModel.Extension.Volume);
                    }
                    _volumeChangedObservable.OnNext(_appearanceVolume);
                    VolumeRefreshedCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Sets the field directly instead of using the setter. This avoids writing back to the
        /// extension, copying to siblings or saving, but still raises the change and refreshes the
        /// button.
        /// </summary>
        public void UpdateAppearanceVolume(int value)
        {
            _appearanceVolume = value;
            RaisePropertyChanged(nameof(AppearanceVolume));
            VolumeRefreshedCommand.Execute(null);
        }

        /// <summary>
        /// DeviceNotified flips on every press, so its value changes each call. An
        /// AudioDeviceTarget argument marks that device as preselected. A bool true marks an
        /// external remote press that enforces the microphone. Any other argument, such as null or
        /// false, is a plain button press.
        /// </summary>
        protected override void Connect(object o)
        {
            var isMicrophoneEnforced = false;
            var invokeSource = InvokeSource.Button;
            DeviceNotified = !DeviceNotified;

            if (o is AudioDeviceTarget)
            {
                var device = (AudioDeviceTarget)o;

                switch (device)
                {
                    case AudioDeviceTarget.BaseMicrophone:
                        PbxManager.AudioDeviceManager.IsMicrophonePreselected = true;
                        _logService.Kpi("Audio Device Microphone used");
                        break;
                    case AudioDeviceTarget.Left:
                        PbxManager.AudioDeviceManager.IsLeftHandsetPreselected = true;
                        _logService.Kpi("Audio Device Left used");
                        break;
                    case AudioDeviceTarget.Right:
                        PbxManager.AudioDeviceManager.IsRightHandsetPreselected = true;
                        _logService.Kpi("Audio Device Right used");
                        break;
                    default:
                        break;
                }

                // The device is not toggled for parked or conference calls, but the appearance is
                // still invoked below.
                if (CallModel != null && CallModel.CallState != CallUiStates.ConnectedPark &&
                    CallModel.CallState != CallUiStates.Conference && CallModel.CallState != CallUiStates.ConferenceHeld)
                {
                    PbxManager.ToggleDevice(CallModel);
                }
            }
            else if (o is bool && (bool)o)
            {
                invokeSource = InvokeSource.ExternalRemote;
                isMicrophoneEnforced = true;
            }

            // Reached on every branch, so every press invokes the appearance with the current call
            // model, which may be null.
            PbxManager.InvokeExtensionAppearance(ExtensionViewModel.Extension, CallModel, invokeSource, isMicrophoneEnforced);
        }

        public override ICallModel CallModel
        {
            get => base.CallModel;
            set
            {
                // Resetting readiness here means the next call that becomes ready triggers
                // NotifyCallWellReady again.
                if (base.CallModel != null && value == null)
                {
                    // was not stopped properly. not to send "call well ready" to element update sync.
                    _isCurrentCallModelReadyForWell = false;
                }
                // Only non-Cisco appearances with a nonzero instance carry a display id;
                // InstanceId 2 gives "2". Otherwise a non-null call model gets null.
                if (value != null && !PbxManager.IsCisco && InstanceId != 0)
                {
                    value.NonCiscoDisplayInstanceId = InstanceId.ToString();
                }
                else if (value != null)
                {
                    value.NonCiscoDisplayInstanceId = null;
                }

                base.CallModel = value;
            }
        }

        public override bool AllowFloat => ExtensionViewModel.AllowFloat;

        public override ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService)
        {
            var cache = new QuabeVia.Components.ButtonBoard.CloudHub.Buttons.PbxExtensionAppearanceCloudHubButtonCache(this);
            cache.Sync(cloudHubService);
            return cache;
        }

        public override string ButtonLabel => C2CExtensions.LineAppearanceButtonLabel(ExtensionViewModel.Extension.ButtonLabel, ExtensionViewModel.Extension.DisplayName);

        public override int SortPriority => 6;

        /// <summary>
        /// Extension id 42 on instance 1 gives "42_1". This value is how the volume copy tells this
        /// appearance from its siblings.
        /// </summary>
        public override string C9RefNum => $"{ExtensionViewModel.Extension.ExtensionInfo.Id}_{InstanceId}";

        public void RefreshState()
        {
            // Privacy and own-appearance come from the call model and this instance together.
            IsPrivacyOn = PbxPrivacyExtension.GetLineAppearancePrivacy(CallModel, InstanceId, PbxManager.IsCisco, out var ownAppearance);
            OwnAppearance = ownAppearance;

            var previousCanAddIntoActivity = _previousCanAddIntoActivity;
            // Eligible only when the call state counts as an activity and there is no target speed
            // dial, or it is unlinked. A null call model gives false.
            var canAddIntoActivity = (CallModel?.CallState.IsInActivities() == true) && (CallModel?.TargetSpeedDial == null || CallModel.TargetSpeedDialUnlinked);
            // The stored value is updated before the float check. A change that happens while
            // floating is not allowed is therefore never sent later; UpdateActivitiesOnFloat
            // resyncs that case.
            CanAddIntoActivity = _previousCanAddIntoActivity = canAddIntoActivity;
            if (AllowFloat || !InPages)
            {
                if (previousCanAddIntoActivity != canAddIntoActivity)
                {
                    _paginationFloatManager.SetItem(this, canAddIntoActivity);
                }
            }

            if (CallModel != null)
            {
                var previousIsCurrentCallModelReadyForWell = _isCurrentCallModelReadyForWell;
                // Only a change from not ready to ready notifies the button store. Staying ready
                // over later refreshes does not notify again.
                _isCurrentCallModelReadyForWell = CallModel.CallState.IsCallWellReady();
                if (!previousIsCurrentCallModelReadyForWell && _isCurrentCallModelReadyForWell)
                {
                    ButtonStore.NotifyCallWellReady(CallModel);
                }
            }
            else
            {
                _previousCanAddIntoActivity = false;
            }

            PbxManager.CloudHubService.UpdateButton(this, true);
        }

        /// <summary>
        /// Copies the saved ExtensionInfo settings into the live extension. A null hold-recall or
        /// toast flag becomes false, and a null priority becomes 0. The KPI logs compare before
        /// assigning, so they fire only when a hold-recall flag really changes.
        /// </summary>
        public void ApplySettings()
        {
            var settingsIHoldRecallEnabled = ExtensionViewModel.Extension.ExtensionInfo.IHoldRecallEnabled ?? false;
            var settingsUHoldRecallEnabled = ExtensionViewModel.Extension.ExtensionInfo.UHoldRecallEnabled ?? false;

            if (ExtensionViewModel.Extension.IHoldRecallEnabled != settingsIHoldRecallEnabled)
            {
                _logService.Kpi($"Hold Recall toggled {(settingsIHoldRecallEnabled ? "On" : "Off")}");
            }
            if (ExtensionViewModel.Extension.UHoldRecallEnabled != settingsUHoldRecallEnabled)
            {
                _logService.Kpi($"Team Hold Recall toggled {(settingsUHoldRecallEnabled ? "On" : "Off")}");
            }

            ExtensionViewModel.Extension.ButtonLabel = ExtensionViewModel.Extension.ExtensionInfo.ButtonLabel;

            ExtensionViewModel.Extension.Ringtone = ExtensionViewModel.Extension.ExtensionInfo.Ringtone;
            ExtensionViewModel.Extension.RingCadence = ExtensionViewModel.Extension.ExtensionInfo.RingCadence;

            // Also resets the buffer, so an unsaved ring-volume edit is discarded.
            RingVolumeBuffer = ExtensionViewModel.Extension.RingVolume = ExtensionViewModel.Extension.ExtensionInfo.RingVolume;

            ExtensionViewModel.Extension.Priority = ExtensionViewModel.Extension.ExtensionInfo.Priority ?? 0;

            ExtensionViewModel.Extension.IHoldRecallEnabled = settingsIHoldRecallEnabled;
            ExtensionViewModel.Extension.UHoldRecallEnabled = settingsUHoldRecallEnabled;

            ExtensionViewModel.Extension.ToastMessageEnabled = ExtensionViewModel.Extension.ExtensionInfo.ToastMessageEnabled ?? false;

            PbxManager.CloudHubService.UpdateButton(this, false);
        }

        private void ShowAdvancedSettings()
        {
            // The dialog gets this view model inside the settings object. The callback is null, so
            // no result is handled here.
            var vm = new PbxLineAppearanceSettings(this, _ringtoneService, _userPreferenceCacheService, _extensionInfoCacheService,
                PbxManager.CloudHubService);
            var param = new DialogParameters { { "settings", vm } };
            _dialogService.ShowDialog("AdvancedSettings", param, null);
        }

        /// <summary>
        /// Does nothing when the buffer equals the stored volume. Both copies are set before the
        /// save so the DTO carries the new value. Example: stored 40, buffer 100, failed save: both
        /// return to 40, the buffer stays 100, and the user sees an error.
        /// </summary>
        private async Task SaveVolume()
        {
            if (ExtensionViewModel.Extension.RingVolume == RingVolumeBuffer)
            {
                return;
            }

            var previousVolume = ExtensionViewModel.Extension.RingVolume;

            ExtensionViewModel.Extension.ExtensionInfo.RingVolume = RingVolumeBuffer;
            ExtensionViewModel.Extension.RingVolume = RingVolumeBuffer;

            var success = await _extensionInfoCacheService.UpdateExtensionAsync(
                new System.Collections.Generic.List<DrariRia.Dto.ExtensionInfo>() { ExtensionViewModel.Extension.ToDto() });
            if (!success)
            {
                ExtensionViewModel.Extension.ExtensionInfo.RingVolume =
                    ExtensionViewModel.Extension.RingVolume = previousVolume;
                LogErrorSavingSettings();
            }
        }

        private bool _isPrivacyOn;

        public bool IsPrivacyOn
        {
            get => _isPrivacyOn;
            set => SetProperty(ref _isPrivacyOn, value);
        }

        private bool _ownAppearance;

        public bool OwnAppearance
        {
            get => _ownAppearance;
            set => SetProperty(ref _ownAppearance, value);
        }

        /// <summary>
        /// Set only by RefreshState.
        /// </summary>
        public bool CanAddIntoActivity { get; private set; }

        /// <summary>
        /// Logs the failure and publishes an error notification for the user.
        /// </summary>
        public void LogErrorSavingSettings()
        {
            _logService.Error($"Updating Pbx Extension Settings Failed.");

            _notificationService.Publish(
                "The settings failed to apply. Please try again.",
                NotificationLevel.Error,
                true,
                false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the subscription first ends the throttle, so a volume still inside its
                // 5-second window is not saved.
                _volumeThrottle?.Dispose();
                _volumeChangedObservable?.Dispose();
            }
        }
        public bool InPages { get; set; }

        /// <summary>
        /// Unlike RefreshState, this calls SetItem every time, which resyncs the pagination manager
        /// after AllowFloat or InPages changes. When floating is not allowed and the item is on
        /// pages, it passes false.
        /// </summary>
        public void UpdateActivitiesOnFloat()
        {
            bool toRemove;
            if (AllowFloat || !InPages)
            {
                var canAddIntoActivity = (CallModel?.CallState.IsInActivities() == true) && (CallModel?.TargetSpeedDial == null || CallModel.TargetSpeedDialUnlinked);
                toRemove = canAddIntoActivity;
            }
            else
            {
                toRemove = false;
            }
            _paginationFloatManager.SetItem(this, toRemove);
        }
    }
}
