/*
 * View model for one line-appearance button of a PBX extension, identified by the extension id
 * plus an instance number. Its InvokeAction is Connect, which either switches the audio device of
 * a live call or asks PbxManager to invoke the appearance. RefreshState recomputes privacy,
 * activity eligibility and call-well readiness, then pushes the button to the cloud hub.
 * Appearance volume is shared by every appearance of the same extension: a change here is copied
 * to the siblings and saved after a throttle. Ring volume is edited in a buffer and saved through
 * SaveVolume, which reverts on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;
using MineTra.Contracts;
using Prism.Commands;
using Prism.Services.Dialogs;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CallTypes.Pbx.AdvancedSettings;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.Notifications;
using C9CallTypes.Pbx.Utility;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Services.CallManager;
using DrameNix.Common.Components.Extension;
using DrameNix.Contracts.Pagination;
using C9CloudHub.Contracts.Services;
using C9CallTypes.Pbx.Contracts.Services.CallManager;

namespace C9CallTypes.Pbx
{
    public class PbxExtensionAppearanceViewModel : PbxDialPadViewModelBase, IPbxExtensionAppearanceViewModel
    {
        private readonly ILogService _logService;
        private readonly Subject<int> _volumeChangedObservable = new Subject<int>();
        private readonly IDialogService _dialogService;
        private readonly IRingtoneService _ringtoneService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly INotificationService _notificationService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly IPaginationFloatManager _paginationFloatManager;
        private readonly ICloudHubService _cloudHubService;

        /// <summary>
        /// Remembers the last call-well readiness, so NotifyCallWellReady fires only when it turns
        /// from false to true.
        /// </summary>
        private bool _isCurrentCallModelReadyForWell;
        /// <summary>
        /// Last eligibility computed by RefreshState; SetItem is called only when the new value
        /// differs from it.
        /// </summary>
        private bool _previousCanAddIntoActivity = false;
        private int _instanceId;
        private int _ringVolumeBuffer;
        private int _appearanceVolume;
        private bool _deviceNotified;
        private int _previousVolume;
        private bool _isButtonMuted;
        private readonly IDisposable _volumeThrottle;

        public PbxExtensionAppearanceViewModel(ILogService logService, IPbxManager pbxManager, IButtonStore buttonStore, IPbxExtensionViewModel extensionViewModel, IDialogService dialogService, IRingtoneService ringtoneService, IUserPreferenceCacheService userPreferenceCacheService, INotificationService notificationService, int instance, IExtensionInfoCacheService extensionInfoCacheService, IPaginationFloatManager paginationFloatManager, IPbxStartManager pbxStartManager, ICloudHubService cloudHubService, IUIClickModeService uiClickModeService)
            : base(pbxManager, buttonStore, cloudHubService, uiClickModeService)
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
            _cloudHubService = cloudHubService;
            
            RingVolumeBuffer = extensionViewModel.Extension.RingVolume;
            // The field is set directly, so construction does not trigger the setter's sibling
            // updates, throttled save or refresh.
            _appearanceVolume = extensionViewModel.Extension.Volume;
            InvokeAction = Connect;
            // These two commands only change the buffer; the extension's ring volume changes when
            // SaveVolumeCommand runs.
            MuteRingVolume = new DelegateCommand(() => RingVolumeBuffer = 0);
            MaxRingVolume = new DelegateCommand(() => RingVolumeBuffer = 100);
            ToggleMuteButtonVolumeCommand = new DelegateCommand(ToggleMuteAppearanceVolume);
            ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);
            SaveVolumeCommand = new DelegateCommand(() => SaveVolume());

            // Throttle emits only after 5 seconds with no new volume, so a run of changes produces
            // one save. The whole extension DTO is sent, so the emitted value itself is not read.
            _volumeThrottle = _volumeChangedObservable.Throttle(TimeSpan.FromMilliseconds(5000)).Subscribe(async (vol) =>
            {
                if (!await _extensionInfoCacheService.UpdateExtensionAsync(new List<DrariRia.Dto.ExtensionInfo>() { ExtensionViewModel.Extension.ToDto() }))
                {
                    _logService.Error($"Failed to update volume on appearance '{C9RefNum}'");
                }
            });
        }

        public bool IsButtonMuted
        {
            get { return _isButtonMuted; }
            private set
            {
                SetProperty(ref _isButtonMuted, value);
            }
        }

        private void ToggleMuteAppearanceVolume()
        {
            if (IsButtonMuted)
            {
                // Unmuting restores the level stored at mute time, or 20 when that level is below
                // 1. For example, muting at 35 stores 35, and unmuting sets 35 again and clears
                // the stored level.
                AppearanceVolume = _previousVolume < 1 ? 20 : _previousVolume;
                _previousVolume = 0;
            }
            else
            {
                _previousVolume = AppearanceVolume;
                AppearanceVolume = 0;
            }
            
        }

        public ICommand MuteRingVolume { get; }
        public ICommand ToggleMuteButtonVolumeCommand { get; }
        public ICommand MaxRingVolume { get; }
        public ICommand ShowAdvancedSettingsCommand { get; }
        public ICommand SaveVolumeCommand { get; }
        public IPbxExtensionViewModel ExtensionViewModel { get; }

        public bool DeviceNotified
        {
            get { return _deviceNotified; }
            set { SetProperty(ref _deviceNotified, value); }
        }

        public int InstanceId
        {
            get { return _instanceId; }
            set { SetProperty(ref _instanceId, value); }
        }

        public IPbxStartManager PbxStartManager { get; }

        /// <summary>
        /// The ring volume to be applied to the Extension instance of this Appearance Button.
        /// </summary>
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
                // Side effects run only when SetProperty reports a change. The new level is
                // written to the shared extension and copied to every other appearance of it
                // through UpdateAppearanceVolume. It is then queued for the throttled save and
                // shown through VolumeRefreshedCommand.
                if (SetProperty(ref _appearanceVolume, value))
                {
                    ExtensionViewModel.Extension.Volume = _appearanceVolume;
                    //here we just need to update the appearance volumes that arent our own
                    foreach (var appearanceViewModel in ExtensionViewModel.Appearances.Where(a => a.C9RefNum != C9RefNum))
                    {
                        appearanceViewModel.UpdateAppearanceVolume(ExtensionViewModel.Extension.Volume);
                    }
                    _volumeChangedObservable.OnNext(_appearanceVolume);
                    VolumeRefreshedCommand.Execute(null);

                    // Mute state follows the level: 0 marks the button muted, and any other level
                    // unmarks it.
                    IsButtonMuted = value == 0;
                }
            }
        }

        //********Affect only the appearance itself********
        //here we are just updating the appearance volumes (used when changing one vol, and updating all)
        public void UpdateAppearanceVolume(int value)
        {
            // Writes the field, not the property, so the sibling does not re-broadcast the value,
            // queue another save or change IsButtonMuted.
            _appearanceVolume = value;
            RaisePropertyChanged(nameof(AppearanceVolume));
            VolumeRefreshedCommand.Execute(null);
        }

        protected override void Connect(object o)
        {
            var shouldPush = false;
            var setting = InvokeSource.Default;
            // Flips on every press, whichever branch follows, so a property change is raised each
            // time.
            DeviceNotified = !DeviceNotified;

            // An audio-device target first records which device was preselected.
            if (o is AudioDeviceTarget row)
            {
                switch (row)
                {
                    case AudioDeviceTarget.Microphone:
                        PbxManager.AudioDeviceManager.IsMicrophonePreselected = true;
                        _logService.Kpi("Audio Device Microphone used");
                        break;
                    case AudioDeviceTarget.LeftHandset:
                        PbxManager.AudioDeviceManager.IsLeftHandsetPreselected = true;
                        _logService.Kpi("Audio Device Left used");
                        break;
                    default:
                        PbxManager.AudioDeviceManager.IsRightHandsetPreselected = true;
                        _logService.Kpi("Audio Device Right used");
                        break;
                }
                // If a call is present and not Dropped, Ringing or Transferring, the press
                // switches the call's device and returns without invoking the appearance.
                // Otherwise it falls through to InvokeExtensionAppearance with the Default source.
                if (CallModel != null && CallModel.CallState != Contracts.Services.PbxServices.Models.CallUiStates.Dropped && CallModel.CallState != Contracts.Services.PbxServices.Models.CallUiStates.Ringing && CallModel.CallState != Contracts.Services.PbxServices.Models.CallUiStates.Transferring)
                {
                    PbxManager.ToggleDevice(CallModel, InvokeSource.Default);
                    return;
                }
            }
            else
            {
                // Only a bool true counts as off-hook, which also sets shouldPush; false, null or
                // any other object keeps the Default source.
                if (o is bool isOffHook && isOffHook)
                {
                    setting = InvokeSource.OffHook;
                    shouldPush = true;
                }
            }

            PbxManager.InvokeExtensionAppearance(ExtensionViewModel.Extension, CallModel, setting, shouldPush);
        }

        public override ICallModel CallModel
        {
            get { return base.CallModel; }
            set
            {
                // Clearing the call resets readiness, so the next call's first ready state
                // notifies the button store again.
                if (base.CallModel != null && value == null)
                {
                    _isCurrentCallModelReadyForWell = false;
                }
                
                // When PbxManager.IsCisco is false and the instance is non-zero, the call carries
                // this instance as text, so instance 2 gives "2". In every other case with a call,
                // the value is cleared.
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

        public override bool AllowFloat
        {
            get { return (ExtensionViewModel.AllowFloat); }
        }

        public override string ButtonLabel
        {
            get
            {
                return ExtensionViewModel.Extension.ButtonLabel.LineAppearanceButtonLabel(ExtensionViewModel.Extension.DisplayName);
            }
        }

        public override int SortPriority
        {
            get { return 6; }
        }

        /// <summary>
        /// Latching is fixed on by the base constructor and cannot be toggled for an appearance.
        /// </summary>
        protected override Task ToggleIsLatching()
        {
            throw new NotSupportedException();
        }

        public override string C9RefNum
        {
            // Combines extension id and instance, so id 42 and instance 3 give "42_3".
            // AppearanceVolume uses this to skip itself when updating siblings.
            get { return $"{ExtensionViewModel.Extension.ExtensionInfo.Id}_{InstanceId}"; }
        }

        public void RefreshState()
        {
            // Privacy and ownership are computed together from the call, the instance and the
            // IsCisco flag.
            IsPrivacyOn = PbxPrivacyExtension.GetLineAppearancePrivacy(CallModel, InstanceId, PbxManager.IsCisco, out var ownAppearance);
            OwnAppearance = ownAppearance;

            var previousAdd = _previousCanAddIntoActivity;

            // Eligible only when the call implements IPbxReadWriteProperties with a state in
            // activities and has no target speed dial, or that speed dial is unlinked. A null call
            // gives false.
            var canAdd = (CallModel as IPbxReadWriteProperties)?.CallState.IsInActivities() == true && (CallModel?.TargetSpeedDial == null || CallModel.TargetSpeedDialUnlinked);
            CanAddIntoActivity = _previousCanAddIntoActivity = canAdd;

            // The float manager is told only when floating is allowed or the button is outside
            // pages, and only when eligibility changed since the last refresh.
            if (AllowFloat || !InPages)
            {
                if (previousAdd != canAdd)
                {
                    _paginationFloatManager.SetItem(this, canAdd);
                }
            }

            if (CallModel != null)
            {
                var previousReadyForWell = _isCurrentCallModelReadyForWell;
                _isCurrentCallModelReadyForWell = CallModel.CallState.IsCallWellReady();
                if (!previousReadyForWell && _isCurrentCallModelReadyForWell)
                {
                    ButtonStore.NotifyCallWellReady(this.CallModel);
                }
            }
            else
            {
                _previousCanAddIntoActivity = false;
            }

            // Runs last, so the cloud hub sees the updated privacy, ownership and activity values.
            _cloudHubService.UpdateButton(this, true);
        }

        public void ApplySettings()
        {
            // Nullable flags count as enabled only when exactly true, so null means off.
            var iHoldRecallEnabled = ExtensionViewModel.Extension.ExtensionInfo.IHoldRecallEnabled == true;
            var uHoldRecallEnabled = ExtensionViewModel.Extension.ExtensionInfo.UHoldRecallEnabled == true;

            // The comparisons run before the assignments below, so a KPI is logged only when the
            // stored flag actually changes.
            if (ExtensionViewModel.Extension.IHoldRecallEnabled != iHoldRecallEnabled)
            {
                _logService.Kpi($"Hold Recall toggled {(iHoldRecallEnabled ? "On" : "Off")}");
            }
            if (ExtensionViewModel.Extension.UHoldRecallEnabled != uHoldRecallEnabled)
            {
                _logService.Kpi($"Team Hold Recall toggled {(uHoldRecallEnabled ? "On" : "Off")}");
            }

            ExtensionViewModel.Extension.ButtonLabel = ExtensionViewModel.Extension.ExtensionInfo.ButtonLabel;
            ExtensionViewModel.Extension.Ringtone = ExtensionViewModel.Extension.ExtensionInfo.Ringtone;
            ExtensionViewModel.Extension.RingCadence = ExtensionViewModel.Extension.ExtensionInfo.RingCadence;
            // Ring volume is written to both the extension and the buffer, replacing any unsaved
            // buffer edit.
            RingVolumeBuffer = ExtensionViewModel.Extension.RingVolume = ExtensionViewModel.Extension.ExtensionInfo.RingVolume;

            ExtensionViewModel.Extension.Priority = ExtensionViewModel.Extension.ExtensionInfo.Priority ?? false;
            ExtensionViewModel.Extension.IHoldRecallEnabled = iHoldRecallEnabled;
            ExtensionViewModel.Extension.UHoldRecallEnabled = uHoldRecallEnabled;
            ExtensionViewModel.Extension.ToastMessageEnabled = ExtensionViewModel.Extension.ExtensionInfo.ToastMessageEnabled == true;

            _cloudHubService.UpdateButton(this, false);
        }

        

        #region Private Methods

        private void ShowAdvancedSettings()
        {
            var settings = new PbxLineAppearanceSettings(this, _ringtoneService, _userPreferenceCacheService, _extensionInfoCacheService, _cloudHubService);
            var dialogParameters = new DialogParameters { { "settings", settings } };
            // No callback is passed, so nothing here reacts to how the dialog closes.
            _dialogService.ShowDialog("AdvancedSettings", dialogParameters, null);
        }

        private async Task SaveVolume()
        {
            // Nothing is sent when the buffer already matches the stored ring volume.
            if (ExtensionViewModel.Extension.RingVolume == RingVolumeBuffer)
            {
                return;
            }
            // The new value goes into both extension copies before the save is awaited, and on
            // failure both go back. For example, stored 40 and buffer 70 ends at 40 again while
            // the buffer stays 70.
            var previousVolume = ExtensionViewModel.Extension.RingVolume;
            ExtensionViewModel.Extension.ExtensionInfo.RingVolume = RingVolumeBuffer;
            ExtensionViewModel.Extension.RingVolume = RingVolumeBuffer;

            if (!await _extensionInfoCacheService.UpdateExtensionAsync(new List<DrariRia.Dto.ExtensionInfo>() { ExtensionViewModel.Extension.ToDto() }))
            {
                ExtensionViewModel.Extension.ExtensionInfo.RingVolume = ExtensionViewModel.Extension.RingVolume = previousVolume;

                LogErrorSavingSettings();
            }
        }

        private bool _isPrivacyOn;

        public bool IsPrivacyOn
        {
            get { return _isPrivacyOn; }
            set { SetProperty(ref _isPrivacyOn, value); }
        }

        private bool _ownAppearance;

        public bool OwnAppearance
        {
            get { return _ownAppearance; }
            set { SetProperty(ref _ownAppearance, value); }
        }

        public bool CanAddIntoActivity { get; private set; }

        public void LogErrorSavingSettings()
        {
            _logService.Error("Updating Pbx Extension Settings Failed.");
            // The failure is both logged and shown to the user as an error notification.
            _notificationService.Publish("The settings failed to apply. Please try again.", NotificationLevel.Error, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The throttle subscription is released before the subject it listens to.
                _volumeThrottle?.Dispose();
                _volumeChangedObservable?.Dispose();
            }
        }
        #endregion

        public void UpdateActivitiesOnFloat()
        {
            bool canAdd;
            // Unlike RefreshState, this always calls SetItem, forcing false when floating is not
            // allowed and the button is in pages.
            if (AllowFloat || !InPages)
            {
                canAdd = (CallModel as IPbxReadWriteProperties)?.CallState.IsInActivities() == true && (((CallModel?.TargetSpeedDial) == null) || (CallModel?.TargetSpeedDialUnlinked == true));
            }
            else
            {
                canAdd = false;
            }
            _paginationFloatManager.SetItem(this, canAdd);
        }

        /// <summary>
        /// Read by RefreshState and UpdateActivitiesOnFloat to decide whether float eligibility is
        /// reported.
        /// </summary>
        public bool InPages { get; set; }
    }
}
