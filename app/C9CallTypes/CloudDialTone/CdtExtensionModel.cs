/*
 * View model for one cloud dial tone extension. It is built from a CdtUserExtension record,
 * copying its fields into bindable properties and creating one appearance model per appearance in
 * that record. User actions go through commands and property setters: the float toggles, the ring
 * volume slider and its mute and max buttons, and divert. Persisted settings are rebuilt with
 * ToDto and saved through the manager's ExtensionService. Registration reports from the
 * appearances are counted, so the manager's registry is told only when the count moves between
 * zero and one. Subscribe and SetupBatchSubscribe act only after UpdateProvisionedStatus has set
 * IsProvisioned; UnSubscribe and Dispose tear the appearances down again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.RemoteControl;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Contracts;
using DrameNix.Contracts.Pagination;
using C9StateMachine;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Commands;
using Prism.Mvvm;

namespace C9CallTypes.CloudDialTone
{
    /// <summary>
    /// BindableBase's SetProperty returns true and raises a change notification only when the new
    /// value differs from the stored one, and several setters below rely on that result.
    /// </summary>
    public class CdtExtensionModel : BindableBase, ICdtExtensionViewModel, IAppearanceExtension<ICdtExtensionAppearanceModel>, IDisposable
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ITaskFactory _taskFactory;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IGatewayService _gatewayService;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IButtonStore _buttonStore;
        private readonly ICdtManager _cdtManager;
        private readonly ICallHistoryService _callHistoryService;
        private readonly IWarningToneService _warningToneService;
        private readonly IRecordingOnDemandService _recordingOnDemandService;
        private readonly IUIClickModeService _uiClickModeService;
        private readonly ICdtUnsupervisedConferenceManager _unsupervisedConferenceManager;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly INotificationService _notificationService;
        private readonly ISoundPlayer _soundPlayer;
        private readonly IRemoteControllerManager _remoteControllerManager;
        private readonly ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> _cdtRemoteStatusUploader;
        /// <summary>
        /// Owned by this extension: filled only by GenerateAppearance, emptied by Clear, and read
        /// by callers through Appearances.
        /// </summary>
        private readonly List<ICdtExtensionAppearanceModel> _appearances;
        private readonly IPaginationFloatManager _paginationFloatManager;
        private readonly ICloudHubService _cloudHubService;
        private readonly IProtobufService _protobufService;
        private readonly IAudioPlayerFactory _audioPlayerFactory;

        private string _displayName;
        private string _ringTone;
        private int _ringToneVolume;
        private string _ringCadence;
        private int _volume;
        private bool _priority;
        private bool _iHoldRecallEnabled;
        private bool _uHoldRecallEnabled;
        private bool _allowPopup;
        private bool _isOutboundChannel;
        private bool _allowFloat;
        private bool _allowRemoteActiveFloat;
        private bool _defaultPrivacyOn;
        /// <summary>
        /// Carries each user-driven ring volume change; the constructor throttles it so a burst of
        /// slider moves produces a single save.
        /// </summary>
        private readonly Subject<float> _ringToneVolumeObservable = new Subject<float>();
        private bool _isRegistered;
        private bool _isRegisteredFlagSet;
        /// <summary>
        /// Used by MaxAttributeVolume as the volume it sets.
        /// </summary>
        public const int CdtVolumeDefault = 100;
        /// <summary>
        /// Number of registration reports received minus unregistration reports, held at zero or
        /// above by UpdateRegistrationStatus.
        /// </summary>
        private int _registeredCount;

        private bool _divertStatus;
        private ObservableCollection<string> _divertTargetList;
        private string _divertTarget;
        private bool _isDivertToggleEnabled;

        public CdtExtensionModel(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService,
            IDispatcherProvider dispatcherProvider, ITaskFactory taskFactory,
            IApplicationSettingsCacheService applicationSettingsCacheService, IAppSettingsService appSettingsService,
            IGatewayService gatewayService, IAudioDeviceManager audioDeviceManager, IButtonStore buttonStore,
            ISoundPlayer soundPlayer, ICdtManager cdtManager, INotificationService notificationService,
            IPaginationFloatManager paginationFloatManager, ICloudHubService cloudHubService,
            IProtobufService protobufService, ICallHistoryService callHistoryService,
            IWarningToneService warningToneService, IRecordingOnDemandService recordingOnDemandService,
            IUIClickModeService uiClickModeService,
            ICdtUnsupervisedConferenceManager unsupervisedConferenceManager, CdtUserExtension extension,
            IButtonBoardService buttonBoardService,
            IRemoteControllerManager remoteControllerManager,
            ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> cdtRemoteStatusUploader,
            IAudioPlayerFactory audioPlayerFactory)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _dispatcherProvider = dispatcherProvider;
            _taskFactory = taskFactory;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _appSettingsService = appSettingsService;
            _gatewayService = gatewayService;
            _audioDeviceManager = audioDeviceManager;
            _buttonStore = buttonStore;
            _soundPlayer = soundPlayer;
            _cdtManager = cdtManager;
            _notificationService = notificationService;
            _paginationFloatManager = paginationFloatManager;
            _cloudHubService = cloudHubService;
            _protobufService = protobufService;
            _callHistoryService = callHistoryService;
            _warningToneService = warningToneService;
            _recordingOnDemandService = recordingOnDemandService;
            _uiClickModeService = uiClickModeService;
            _unsupervisedConferenceManager = unsupervisedConferenceManager;
            _buttonBoardService = buttonBoardService;
            _remoteControllerManager = remoteControllerManager;
            _cdtRemoteStatusUploader = cdtRemoteStatusUploader;
            _audioPlayerFactory = audioPlayerFactory;

            _appearances = new List<ICdtExtensionAppearanceModel>();

            // A null Id from the record becomes 0 here and is sent back as 0 by ToDto.
            Id = extension.Id ?? 0;
            UserId = extension.UserId;
            ExtensionId = extension.ExtensionId;
            FirmLineDisplayName = extension.DisplayName;
            ExtensionNumber = extension.ExtensionNumber;
            DirectInwardDial = extension.DirectInwardDial;
            IsDivertToggleEnabled = extension.Divert;
            // Assigned through the property, so PreviousDivertTarget takes the field's starting
            // null at construction.
            DivertTarget = extension.DivertTarget;
            // Only the Target string of each divert target is kept; ToDto does not send this list
            // back.
            DivertTargetList = new ObservableCollection<string>(extension.DivertTargets.Select(divertTarget => divertTarget.Target));
            CallForwardBusy = extension.CallForwardBusy;
            CallForwardNoAnswer = extension.CallForwardNoAnswer;
            CallForwardNoAnswerNoOfRing = extension.CallForwardNoAnswerNoOfRing;
            IsPrimary = extension.IsPrimary;
            // A non-empty button label wins; with ButtonLabel "" or null the firm display name is
            // shown. ToDto later writes DisplayName into ButtonLabel.
            _displayName = string.IsNullOrEmpty(extension.ButtonLabel)
                ? extension.DisplayName
                : extension.ButtonLabel;
            _ringTone = extension.Ringtone;
            // Written to the field rather than the property, so construction does not push a value
            // into the throttled save stream.
            _ringToneVolume = Convert.ToInt32(extension.RingToneVolume);
            _ringCadence = extension.RingCadence;
            _priority = extension.Priority;
            _iHoldRecallEnabled = extension.IHoldRecallEnabled;
            _uHoldRecallEnabled = extension.UHoldRecallEnabled;
            _allowPopup = extension.AllowPopUp;
            _isOutboundChannel = extension.IsOutbound;
            _allowFloat = extension.AllowFloat;
            _allowRemoteActiveFloat = extension.RemoteActiveFloat;
            // The record's recording option is mapped to a button option with help from the user
            // preference cache; this value is fixed for the object's lifetime.
            ButtonRecordingOption =
                DrameNix.Common.DialPadState.RecordingOptionExtension.ToButtonRecordingOption(
                    extension.RecordingOption, _userPreferenceCacheService);

            GenerateAppearances(extension.Appearances);
            // The command runs the async toggle without awaiting it, so any exception from the
            // save surfaces in the async lambda rather than in the command's caller.
            ToggleFloatCommand = new DelegateCommand(async () => await ToggleFloat());
            ToggleRemoteActiveFloatCommand = new DelegateCommand(async () => await ToggleRemoteActiveFloat());
            // Throttle passes a value on only after 1000 ms with no newer one. For example, slider
            // values 40, 55 and 70 set half a second apart cause one save, a second after 70. The
            // emitted value is not used, because UpdateRingToneVolume rebuilds the record from the
            // current properties. The call runs on the Rx scheduler thread, not the caller's.
            _ringToneVolumeObservable.Throttle(TimeSpan.FromMilliseconds(1000)).Subscribe((float ringToneVolume) =>
            {
                UpdateRingToneVolume();
            });
            MuteAttributeVolume = new DelegateCommand(() =>
            {
                // Goes through the property, so a volume that is already 0 triggers no save and no
                // KPI log.
                RingToneVolume = 0;
                _logService.Info("User uses the quick mute/unmute action in the touch mode volume slider");
            });
            MaxAttributeVolume = new DelegateCommand(() => { RingToneVolume = CdtVolumeDefault; });
            // Divert is toggled by the manager using ExtensionId; DivertStatus is not changed
            // here.
            DivertStatusToggle = new DelegateCommand(() => { _cdtManager.DivertExtension(ExtensionId); });
        }

        #region Commands

        public ICommand ToggleFloatCommand { get; }
        public ICommand ToggleRemoteActiveFloatCommand { get; }
        public ICommand DivertStatusToggle { get; }

        #endregion

        #region Initialisation

        private void GenerateAppearances(
            Google.Protobuf.Collections.RepeatedField<CdtAppearance> cdtExtensionCdtLineAppearanceList)
        {
            // Instances are numbered 1, 2, 3… in the order of the repeated field; an empty field
            // creates no appearances.
            int appearanceCount = 0;
            foreach (CdtAppearance cdtExtensionCdtLineAppearance in cdtExtensionCdtLineAppearanceList)
            {
                appearanceCount = appearanceCount + 1;
                GenerateAppearance(cdtExtensionCdtLineAppearance, appearanceCount);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the live list, so callers see later additions and Clear.
        /// </summary>
        public IEnumerable<ICdtExtensionAppearanceModel> Appearances => _appearances;

        public string FirmLineDisplayName { get; }
        public bool IsPrimary { get; set; }

        public string DisplayName
        {
            get { return _displayName; }
            private set { SetProperty(ref _displayName, value); }
        }

        public bool IsDivertToggleEnabled
        {
            get { return _isDivertToggleEnabled; }
            set { SetProperty(ref _isDivertToggleEnabled, value); }
        }

        public string PreviousDivertTarget { get; set; }

        public string DivertTarget
        {
            get { return _divertTarget; }
            set
            {
                // Captured before SetProperty, so it updates even when the value is unchanged.
                // Setting "A" twice leaves PreviousDivertTarget as "A".
                PreviousDivertTarget = DivertTarget;
                SetProperty(ref _divertTarget, value);
            }
        }

        public ObservableCollection<string> DivertTargetList
        {
            get { return _divertTargetList; }
            set { SetProperty(ref _divertTargetList, value); }
        }

        public string CallForwardNoAnswer { get; }
        public int CallForwardNoAnswerNoOfRing { get; }
        public string CallForwardBusy { get; }

        public void UpdateDisplayName(string buttonLabel)
        {
            DisplayName = buttonLabel;
        }

        /// <summary>
        /// Only empties the list; the appearances are not unsubscribed or disposed here.
        /// </summary>
        public void Clear()
        {
            _appearances.Clear();
        }

        public bool IsOutboundChannel
        {
            get { return _isOutboundChannel; }
            set { SetProperty(ref _isOutboundChannel, value); }
        }

        public bool AllowFloat
        {
            get { return _allowFloat; }
            set { SetProperty(ref _allowFloat, value); }
        }
        public bool AllowRemoteActiveFloat
        {
            get { return _allowRemoteActiveFloat; }
            set { SetProperty(ref _allowRemoteActiveFloat, value); }
        }

        public string ExtensionNumber { get; }
        public long ExtensionId { get; }

        public string DirectInwardDial { get; }
        public long Id { get; }
        public int UserId { get; }

        public string RingTone
        {
            get { return _ringTone; }
            set { SetProperty(ref _ringTone, value); }
        }

        public ICommand MuteAttributeVolume { get; }

        public ICommand MaxAttributeVolume { get; }

        public int RingToneVolume
        {
            get { return _ringToneVolume; }
            set
            {
                // The KPI log and the throttled save happen only for a real change while
                // ApplyingVolumeFromAdvSettings is false. This lets settings applied from
                // elsewhere update the UI without saving them again.
                if (SetProperty(ref _ringToneVolume, value) && !ApplyingVolumeFromAdvSettings)
                {
                    _logService.Kpi("Ring Volume adjusted");
                    _ringToneVolumeObservable.OnNext(value);
                }
            }
        }

        public string RingCadence
        {
            get { return _ringCadence; }
            set { SetProperty(ref _ringCadence, value); }
        }

        public int Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }

        public bool Priority
        {
            get { return _priority; }
            set { SetProperty(ref _priority, value); }
        }

        public bool IHoldRecallEnabled
        {
            get { return _iHoldRecallEnabled; }
            set { SetProperty(ref _iHoldRecallEnabled, value); }
        }

        public bool UHoldRecallEnabled
        {
            get { return _uHoldRecallEnabled; }
            set { SetProperty(ref _uHoldRecallEnabled, value); }
        }

        public bool AllowPopup
        {
            get { return _allowPopup; }
            set { SetProperty(ref _allowPopup, value); }
        }

        public bool DivertStatus
        {
            get { return _divertStatus; }
            set
            {
                // On a real change, each appearance's button is refreshed through the cloud hub
                // service, passing false.
                if (SetProperty(ref _divertStatus, value))
                {
                    foreach (ICdtExtensionAppearanceModel pseudoHandsetLineAppearance in _appearances)
                    {
                        _cloudHubService.UpdateButton(pseudoHandsetLineAppearance, false);
                    }
                }
            }
        }

        public bool IsRegistered
        {
            get { return _isRegistered; }
            private set { SetProperty(ref _isRegistered, value); }
        }

        /// <summary>
        /// While true, RingToneVolume changes update the UI but are not logged or saved.
        /// </summary>
        public bool ApplyingVolumeFromAdvSettings { get; set; }

        public bool IsProvisioned { get; private set; }

        #endregion

        public void UpdateProvisionedStatus(bool onLayout)
        {
            // Returns early when nothing changes, so the manager updates its icon only when the
            // provisioned state flips.
            if (IsProvisioned == onLayout)
                return;

            IsProvisioned = onLayout;
            _cdtManager.UpdateIconOnIsProvisionedChange();
        }

        /// <summary>
        /// Appearances are unsubscribed first, then the extension reports itself unregistered once,
        /// which lowers a positive registered count by one.
        /// </summary>
        public void UnSubscribe()
        {
            foreach (ICdtExtensionAppearanceModel appearance in Appearances)
            {
                appearance.UnSubscribe();
            }

            // Also publishes the warning if the extension is still provisioned; the button caches
            // are removed only after that.
            UpdateRegistrationStatus(false);
            _buttonBoardService.RemoveCdtButtonCaches(this);
        }

        public void GenerateAppearance(CdtAppearance appearance, int instance)
        {
            CdtExtensionAppearanceModel cdtExtensionAppearanceModel = new CdtExtensionAppearanceModel(
                _logService,
                _dispatcherProvider,
                _taskFactory,
                _applicationSettingsCacheService,
                _appSettingsService,
                _gatewayService,
                _audioDeviceManager,
                _buttonStore,
                _cdtManager,
                _soundPlayer,
                appearance,
                this,
                _paginationFloatManager,
                _cloudHubService,
                _protobufService,
                _callHistoryService,
                _userPreferenceCacheService,
                _warningToneService,
                _recordingOnDemandService,
                _uiClickModeService,
                _unsupervisedConferenceManager,
                _buttonBoardService,
                instance,
                _remoteControllerManager,
                _cdtRemoteStatusUploader,
                _audioPlayerFactory
            );

            _appearances.Add(cdtExtensionAppearanceModel);
        }

        private async Task ToggleFloat()
        {
            // The value is flipped before the save so that ToDto carries the new setting.
            AllowFloat = !AllowFloat;
            _logService.Kpi($"Float Toggle {(AllowFloat ? "On" : "Off")} used");
            if (await _cdtManager.ExtensionService.SaveAsync(ToDto()) == false)
            {
                LogErrorSavingSettings();
                // When SaveAsync returns false, the flip is undone and the appearances are not
                // refreshed.
                AllowFloat = !AllowFloat;
                return;
            }

            // The cast to the concrete type holds for the appearances created by
            // GenerateAppearance.
            foreach (CdtExtensionAppearanceModel pseudoHandsetLineAppearance in Appearances)
            {
                pseudoHandsetLineAppearance.UpdateActivitiesOnFloat();
            }
        }

        public void UpdateFloat()
        {
            // Flips the setting and refreshes the appearances without saving or rolling back.
            AllowFloat = !AllowFloat;
            foreach (CdtExtensionAppearanceModel pseudoHandsetLineAppearance in Appearances)
            {
                pseudoHandsetLineAppearance.UpdateActivitiesOnFloat();
            }
        }

        private async Task ToggleRemoteActiveFloat()
        {
            AllowRemoteActiveFloat = !AllowRemoteActiveFloat;
            _logService.Kpi($"Remote Active Float Toggle {(AllowRemoteActiveFloat ? "On" : "Off")} used");

            if (await _cdtManager.ExtensionService.SaveAsync(ToDto()) == false)
            {
                LogErrorSavingSettings();
                AllowRemoteActiveFloat = !AllowRemoteActiveFloat;
                return;
            }

            foreach (CdtExtensionAppearanceModel pseudoHandsetLineAppearance in Appearances)
            {
                pseudoHandsetLineAppearance.UpdateActivitiesOnFloat();
            }
        }

        public void UpdateRemoteActiveFloat()
        {
            AllowRemoteActiveFloat = !AllowRemoteActiveFloat;
            foreach (CdtExtensionAppearanceModel pseudoHandsetLineAppearance in Appearances)
            {
                pseudoHandsetLineAppearance.UpdateActivitiesOnFloat();
            }
        }

        public void LogErrorSavingSettings()
        {
            _logService.Error("Updating Cdt Extension Settings Failed.");
            _cdtManager.DisplayError("The settings failed to apply. Please try again.");
        }

        public void Subscribe()
        {
            // Does nothing until UpdateProvisionedStatus has set IsProvisioned to true.
            if (IsProvisioned == false)
                return;

            foreach (ICdtExtensionAppearanceModel appearance in Appearances)
            {
                appearance.Register();
            }

            _buttonBoardService.CreateCdtButtonCaches(this);
        }

        /// <summary>
        /// Like Subscribe but calls RegistrationSetup on each appearance instead of Register; both
        /// build the button caches afterwards.
        /// </summary>
        public void SetupBatchSubscribe()
        {
            if (IsProvisioned == false)
                return;

            foreach (ICdtExtensionAppearanceModel appearance in Appearances)
            {
                appearance.RegistrationSetup();
            }

            _buttonBoardService.CreateCdtButtonCaches(this);
        }

        /// <summary>
        /// Example with two appearances: the first true raises the count to 1 and calls
        /// UpdateRegistry(true); the second makes 2 with no call. A false brings it to 1 with no
        /// call, the next to 0 and calls UpdateRegistry(false). A false at 0 leaves the count at 0
        /// but still warns while provisioned.
        /// </summary>
        public void UpdateRegistrationStatus(bool registered)
        {
            if (registered)
            {
                _registeredCount++;
                if (_registeredCount == 1)
                {
                    _cdtManager.UpdateRegistry(true);
                }
            }
            else
            {
                if (_registeredCount > 0)
                {
                    _registeredCount--;

                    if (_registeredCount == 0)
                    {
                        _cdtManager.UpdateRegistry(false);
                    }
                }

                if (IsProvisioned == true)
                {
                    _notificationService.Publish("One or more of your line appearances is not registered.", NotificationLevel.Warning);
                }
            }

            // IsRegistered follows the latest call, not the count. After two registrations and one
            // unregistration it is false although the count is 1.
            IsRegistered = _isRegisteredFlagSet = registered;
        }

        public string SocketId { get; set; }

        /// <summary>
        /// Collects the InstanceIds of this extension's appearances already placed on any page. It
        /// then finds this extension in the manager's list; First throws if it is absent. The
        /// lowest InstanceId not yet placed is chosen. With instances 1, 2 and 3 and pages using 1
        /// and 3, it returns instance 2. If none is free, FirstOrDefault yields the type's default,
        /// and the lookup returns null unless an appearance has that InstanceId.
        /// </summary>
        public ICdtExtensionAppearanceModel GetNextAppearance(IEnumerable<IPage> pages)
        {
            // Get Current used appearanceInstances
            var currentUsedAppearanceInstances = pages.SelectMany(p => p.Items).Where(p => p.Item is ICdtExtensionAppearanceModel extensionAppearanceModel && object.Equals(extensionAppearanceModel.ExtensionViewModel, this)).Select(p => p.Item).OfType<ICdtExtensionAppearanceModel>().Select(p => p.InstanceId);

            // Get Current extension
            var currentExtension = _cdtManager.Extensions.First(p => object.Equals(p, this));

            // Get Available appearanceInstances
            var firstAvailableAppearance = currentExtension.Appearances.Select(p => p.InstanceId).Except(currentUsedAppearanceInstances).OrderBy(p => p).FirstOrDefault();

            // Find Appearance
            return currentExtension.Appearances.FirstOrDefault(p => p.InstanceId == firstAvailableAppearance);
        }

        /// <summary>
        /// Maps the opposite way to the constructor: DisplayName becomes ButtonLabel and
        /// FirmLineDisplayName becomes DisplayName. DivertTargets, appearances, recording option,
        /// DirectInwardDial and Volume are not included.
        /// </summary>
        public CdtUserExtension ToDto()
        {
            return new CdtUserExtension
            {
                ExtensionId = ExtensionId,
                Id = Id,
                UserId = UserId,
                ButtonLabel = DisplayName,
                DisplayName = FirmLineDisplayName,
                ExtensionNumber = ExtensionNumber,
                IsPrimary = IsPrimary,
                IsOutbound = IsOutboundChannel,
                AllowPopUp = AllowPopup,
                Priority = Priority,
                Ringtone = RingTone,
                RingToneVolume = RingToneVolume,
                RingCadence = RingCadence,
                IHoldRecallEnabled = IHoldRecallEnabled,
                UHoldRecallEnabled = UHoldRecallEnabled,
                Divert = IsDivertToggleEnabled,
                DivertTarget = DivertTarget,
                AllowFloat = AllowFloat,
                CallForwardBusy = CallForwardBusy,
                CallForwardNoAnswer = CallForwardNoAnswer,
                CallForwardNoAnswerNoOfRing = CallForwardNoAnswerNoOfRing,
                RemoteActiveFloat = AllowRemoteActiveFloat,
            };
        }

        public ButtonRecordingOption ButtonRecordingOption { get; }

        /// <summary>
        /// Runs from the throttled subscription with the current settings. Unlike the float
        /// toggles, nothing is rolled back or shown to the user here.
        /// </summary>
        private async Task UpdateRingToneVolume()
        {
            _logService.Info("User changed the volume using the slide");
            var extension = ToDto();
            await _cdtManager.ExtensionService.SaveAsync(extension);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void Dispose()
        {
            // Disposes each appearance but leaves them in the list; Clear empties it separately.
            foreach (CdtExtensionAppearanceModel appearance in Appearances)
            {
                appearance.Dispose();
            }
        }
    }
}
