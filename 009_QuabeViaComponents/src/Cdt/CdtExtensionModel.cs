/*
 * Turns one CdtUserExtension DTO into a bindable extension model that owns one appearance model
 * per DTO appearance and exposes the extension's settings with change notification. Setting
 * changes are saved by rebuilding the DTO with ToDto and passing it to the manager's extension
 * service. Float toggles save at once, and ring volume saves after a one-second quiet period. The
 * lifecycle runs through UpdateProvisionedStatus, then Subscribe to register appearances and build
 * button caches, and UnSubscribe to undo both. Appearances report registration back through
 * UpdateRegistrationStatus, which keeps a count shared across all of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Services;
using DrameNix.Common.RemoteControl;
using DrameNix.Contracts;
using C9StateMachine;
using Prism.Commands;
using Prism.Mvvm;
using C9Logging.Contracts;

namespace QuabeVia.Components.Cdt;

/// <summary>
/// In this context Extension directly refers to an Internal DORBEDEX phone
/// </summary>
public class CdtExtensionModel : BindableBase, ICdtExtensionViewModel
{
    private readonly ILogService _logService;
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
    private readonly IDispatcherProvider _dispatcherProvider;
    private readonly ITaskFactory _taskFactory;
    private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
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
    /// <summary>
    /// Holds the appearances in creation order. GenerateAppearance appends to it and Clear empties
    /// it, and every loop over Appearances reads this same list.
    /// </summary>
    private readonly List<ICdtExtensionAppearanceModel> _appearances = new();
    private string _displayName;
    private readonly INotificationService _notificationService;
    private readonly IPaginationFloatManager _paginationFloatManager;
    private readonly ICloudHubService _cloudHubService;
    private readonly IProtobufService _protobufService;
    private bool _isOutboundChannel;
    private bool _allowFloat;
    private bool _allowRemoteActiveFloat;
    private string _ringTone;
    private int _ringToneVolume;
    private string _ringCadence;
    private int _volume;
    private bool _priority;
    private bool _iHoldRecallEnabled;
    private bool _uHoldRecallEnabled;
    private bool _allowPopup;
    private bool _defaultPrivacyOn;
    private bool _divertStatus;

    public const int CdtVolumeDefault = 100;
    private readonly ISoundPlayer _soundPlayer;
    /// <summary>
    /// Feeds ring-volume changes into the throttled save that the constructor sets up.
    /// </summary>
    private Subject<float> _ringToneVolumeObservable = new();
    private readonly IRemoteControllerManager _remoteControllerManager;
    private readonly ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> _cdtRemoteStatusUploader;
    private bool _isRegistered;
    private bool _isRegisteredFlagSet;
    /// <summary>
    /// Counts the appearances currently reported as registered; each UpdateRegistrationStatus call
    /// moves it up or down by one.
    /// </summary>
    private int _registeredCount;

    /// <summary>
    /// Copies the DTO's values straight into fields, so no change notifications fire here. It then
    /// builds one appearance model per DTO appearance and wires up the commands.
    /// </summary>
    public CdtExtensionModel(
        ILogService logService,
        IUserPreferenceCacheService userPreferenceCacheService,
        IDispatcherProvider dispatcherProvider,
        ITaskFactory taskFactory,
        IApplicationSettingsCacheService applicationSettingsCacheService,
        IGatewayService gatewayService,
        IAudioDeviceManager audioDeviceManager,
        IButtonStore buttonStore,
        ISoundPlayer soundPlayer,
        ICdtManager cdtManager,
        INotificationService notificationService,
        IPaginationFloatManager paginationFloatManager,
        ICloudHubService cloudHubService,
        IProtobufService protobufService,
        ICallHistoryService callHistoryService,
        IWarningToneService warningToneService,
        IRecordingOnDemandService recordingOnDemandService,
        IUIClickModeService uiClickModeService,
        ICdtUnsupervisedConferenceManager unsupervisedConferenceManager,
        CdtUserExtension extension,
        IButtonBoardService buttonBoardService,
        IRemoteControllerManager remoteControllerManager,
        ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> cdtRemoteStatusUploader)
    {
        _logService = logService;
        _userPreferenceCacheService = userPreferenceCacheService;
        _dispatcherProvider = dispatcherProvider;
        _taskFactory = taskFactory;
        _applicationSettingsCacheService = applicationSettingsCacheService;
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

        // A missing Id becomes 0.
        Id = extension.Id ?? 0;
        UserId = extension.UserId;
        ExtensionId = extension.ExtensionId;
        FirmLineDisplayName = extension.DisplayName;
        ExtensionNumber = extension.ExtensionNumber;
        DirectInwardDial = extension.DirectInwardDial;
        Divert = extension.Divert;
        DivertTarget = extension.DivertTarget;
        DivertTargetList = new ObservableCollection<string>(extension.DivertTargets.Select(divertTarget => divertTarget.Target));
        CallForwardBusy = extension.CallForwardBusy;
        CallForwardNoAnswer = extension.CallForwardNoAnswer;
        CallForwardNoAnswerNoOfRing = extension.CallForwardNoAnswerNoOfRing;
        IsPrimary = extension.IsPrimary;
        // A user button label takes precedence. A null or empty label falls back to the firm line
        // display name, which is also kept separately in FirmLineDisplayName.
        _displayName = string.IsNullOrEmpty(extension.ButtonLabel)
            ? extension.DisplayName
            : extension.ButtonLabel;
        _ringTone = extension.Ringtone;
        _ringToneVolume = Convert.ToInt32(extension.RingToneVolume);
        _ringCadence = extension.RingCadence;
        _priority = extension.Priority;
        _iHoldRecallEnabled = extension.IHoldRecallEnabled;
        _uHoldRecallEnabled = extension.UHoldRecallEnabled;
        _allowPopup = extension.AllowPopUp;
        _isOutboundChannel = extension.IsOutbound;
        _allowFloat = extension.AllowFloat;
        _allowRemoteActiveFloat = extension.RemoteActiveFloat;

        ButtonRecordingOption = RecordingOptionExtension.ToButtonRecordingOption(extension.RecordingOption, _userPreferenceCacheService);

        GenerateAppearances(extension.Appearances);

        ToggleFloatCommand = new DelegateCommand(async () => await ToggleFloat());
        ToggleRemoteActiveFloatCommand = new DelegateCommand(async () => await ToggleRemoteActiveFloat());
        // Throttle emits a value only after 1000 ms pass with no newer one, so dragging the volume
        // from 40 to 60 in quick steps saves once. The emitted value itself is ignored because
        // UpdateRingToneVolume rebuilds the DTO from current state.
        _ringToneVolumeObservable.Throttle(TimeSpan.FromMilliseconds(1000))
            .Subscribe(ringToneVolume =>
            {
                UpdateRingToneVolume();
            });
        // Mute and max both go through the RingToneVolume setter, so they take the same logging
        // and throttled save path as manual changes.
        MuteAttributeVolume = new DelegateCommand(() =>
        {
            RingToneVolume = 0;
        });
        MaxAttributeVolume = new DelegateCommand(() =>
        {
            RingToneVolume = CdtVolumeDefault;
        });
        // Divert toggling is handed to the manager by ExtensionId; this command does not change
        // DivertStatus on this model.
        DivertStatusToggle = new DelegateCommand(() => { _cdtManager.DivertExtension(ExtensionId); });
    }

    public ICommand ToggleFloatCommand { get; }
    public ICommand ToggleRemoteActiveFloatCommand { get; }
    public ICommand DivertStatusToggle { get; }

    /// <summary>
    /// Instance ids start at 1 and follow enumeration order, so three DTO appearances become
    /// instances 1, 2 and 3. GetNextAppearance relies on these ids when it picks the lowest free
    /// instance.
    /// </summary>
    private void GenerateAppearances(IEnumerable<CdtAppearance> cdtExtensionCdtLineAppearanceList)
    {
        var instanceId = 0;
        foreach (var item in cdtExtensionCdtLineAppearanceList)
        {
            instanceId++;
            GenerateAppearance(item, instanceId);
        }
    }

    public IEnumerable<ICdtExtensionAppearanceModel> Appearances => _appearances;

    public string FirmLineDisplayName { get; }

    public bool IsPrimary { get; set; }

    public string DisplayName
    {
        get => _displayName;
        private set => SetProperty(ref _displayName, value);
    }

    public bool Divert
    {
        get => _divert;
        set => SetProperty(ref _divert, value);
    }

    public string DivertTarget
    {
        get => _divertTarget;
        set
        {
            // The previous target is captured before SetProperty and is overwritten even when the
            // value is unchanged. Setting the same target twice therefore leaves
            // PreviousDivertTarget equal to DivertTarget.
            PreviousDivertTarget = DivertTarget;
            SetProperty(ref _divertTarget, value);
        }
    }

    public string PreviousDivertTarget
    {
        get => _previousDivertTarget;
        set => _previousDivertTarget = value;
    }

    public ObservableCollection<string> DivertTargetList
    {
        get => _divertTargetList;
        set => SetProperty(ref _divertTargetList, value);
    }

    public string SelectedDivertTarget
    {
        get => _selectedDivertTarget;
        // Selecting a target from the list also sets DivertTarget, which in turn records the prior
        // target as PreviousDivertTarget.
        set 
        {
            SetProperty(ref _selectedDivertTarget, value);
            DivertTarget = value;
        }
    }

    public string CallForwardNoAnswer { get; }

    public int CallForwardNoAnswerNoOfRing { get; }

    public string CallForwardBusy { get; }

    public void UpdateDisplayName(string buttonLabel)
    {
        DisplayName = buttonLabel;
    }

    /// <summary>
    /// Only empties the list; the appearances are neither unsubscribed nor disposed here.
    /// </summary>
    public void Clear()
    {
        _appearances.Clear();
    }

    public bool IsOutboundChannel
    {
        get => _isOutboundChannel;
        set => SetProperty(ref _isOutboundChannel, value);
    }

    public bool AllowFloat
    {
        get => _allowFloat;
        set => SetProperty(ref _allowFloat, value);
    }

    public bool AllowRemoteActiveFloat
    {
        get => _allowRemoteActiveFloat;
        set => SetProperty(ref _allowRemoteActiveFloat, value);
    }

    public string ExtensionNumber { get; }
    public long ExtensionId { get; }
    public string DirectInwardDial { get; }
    public long Id { get; }
    public int UserId { get; }

    public string RingTone
    {
        get => _ringTone;
        set => SetProperty(ref _ringTone, value);
    }

    public ICommand MuteAttributeVolume { get; }
    public ICommand MaxAttributeVolume { get; }
    private string _selectedDivertTarget;
    private bool _divert;
    private string _divertTarget;
    private string _previousDivertTarget;
    private ObservableCollection<string> _divertTargetList;

    public int RingToneVolume
    {
        get => _ringToneVolume;
        set
        {
            // SetProperty returns false for an unchanged value, so no KPI is logged and nothing is
            // saved. While ApplyingVolumeFromAdvSettings is true, the value is stored and notified
            // but never queued for saving.
            if (SetProperty(ref _ringToneVolume, value) && !ApplyingVolumeFromAdvSettings)
            {
                _logService.Kpi("Ring Volume adjusted");
                _ringToneVolumeObservable.OnNext(value);
            }
        }
    }

    public string RingCadence
    {
        get => _ringCadence;
        set => SetProperty(ref _ringCadence, value);
    }

    public int Volume
    {
        get => _volume;
        set => SetProperty(ref _volume, value);
    }

    public bool Priority
    {
        get => _priority;
        set => SetProperty(ref _priority, value);
    }

    public bool IHoldRecallEnabled
    {
        get => _iHoldRecallEnabled;
        set => SetProperty(ref _iHoldRecallEnabled, value);
    }

    public bool UHoldRecallEnabled
    {
        get => _uHoldRecallEnabled;
        set => SetProperty(ref _uHoldRecallEnabled, value);
    }

    public bool AllowPopup
    {
        get => _allowPopup;
        set => SetProperty(ref _allowPopup, value);
    }

    public bool DivertStatus
    {
        get => _divertStatus;
        set
        {
            // Only a real change pushes each appearance's button to the cloud hub service.
            if (SetProperty(ref _divertStatus, value))
            {
                foreach (var dialPadItem in _appearances)
                {
                    _cloudHubService.UpdateButton(dialPadItem, false);
                }
            }
        }
    }

    public bool IsRegistered
    {
        get => _isRegistered;
        private set => SetProperty(ref _isRegistered, value);
    }

    public bool ApplyingVolumeFromAdvSettings { get; set; }
    public bool IsProvisioned { get; private set; }

    /// <summary>
    /// IsProvisioned has a plain setter, so this raises no property change. Subscribe reads it to
    /// decide whether to register appearances.
    /// </summary>
    public void UpdateProvisionedStatus(bool onLayout)
    {
        if (IsProvisioned != onLayout)
        {
            IsProvisioned = onLayout;
        }
    }

    /// <summary>
    /// Provisioning is cleared before registration is reported false, so UpdateRegistrationStatus
    /// skips its "not registered" notification during this teardown. The registration count drops
    /// by exactly one, however many appearances were registered.
    /// </summary>
    public void UnSubscribe()
    {
        foreach (var appearance in Appearances)
        {
            appearance.UnSubscribe();
        }
        UpdateProvisionedStatus(false);
        UpdateRegistrationStatus(false);
        _buttonBoardService.RemoveCdtButtonCaches(this);
    }

    /// <summary>
    /// The given instance number is used as is, and the new model is appended to the list with this
    /// extension as its owner.
    /// </summary>
    public void GenerateAppearance(CdtAppearance appearance, int instance)
    {
        var cdtExtensionAppearance = new CdtExtensionAppearanceModel(
            _logService,
            _dispatcherProvider,
            _taskFactory,
            _applicationSettingsCacheService,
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
            _cdtRemoteStatusUploader);
        _appearances.Add(cdtExtensionAppearance);
    }

    /// <summary>
    /// The flag flips first, then the whole extension DTO is saved. On a false result the flag is
    /// flipped back and an error is shown. Appearances refresh their float activities only after a
    /// successful save.
    /// </summary>
    private async Task ToggleFloat()
    {
        AllowFloat = !AllowFloat;
        _logService.Kpi($"Float Toggle {(AllowFloat ? "On" : "Off")} used");
        if (!await _cdtManager.ExtensionService.SaveAsync(ToDto()))
        {
            LogErrorSavingSettings();
            //revert the change on error
            AllowFloat = !AllowFloat;
        }
        else
        {
            foreach (var dialPadItem in Appearances)
            {
                dialPadItem.UpdateActivitiesOnFloat();
            }
        }
    }

    /// <summary>
    /// Does the same flip and appearance refresh as ToggleFloat, but without saving or logging.
    /// </summary>
    public void UpdateFloat()
    {
        AllowFloat = !AllowFloat;
        foreach (var dialPadItem in Appearances)
        {
            dialPadItem.UpdateActivitiesOnFloat();
        }
    }

    /// <summary>
    /// Applies the same save-and-revert flow as ToggleFloat to the remote active float flag.
    /// </summary>
    private async Task ToggleRemoteActiveFloat()
    {
        AllowRemoteActiveFloat = !AllowRemoteActiveFloat;
        _logService.Kpi($"Remote Active Float Toggle {(AllowRemoteActiveFloat ? "On" : "Off")} used");
        if (!await _cdtManager.ExtensionService.SaveAsync(ToDto()))
        {
            LogErrorSavingSettings();
            //revert the change on error
            AllowRemoteActiveFloat = !AllowRemoteActiveFloat;
        }
        else
        {
            foreach (var dialPadItem in Appearances)
            {
                dialPadItem.UpdateActivitiesOnFloat();
            }
        }
    }

    /// <summary>
    /// Flips remote active float and refreshes the appearances without saving.
    /// </summary>
    public void UpdateRemoteActiveFloat()
    {
        AllowRemoteActiveFloat = !AllowRemoteActiveFloat;
        foreach (var dialPadItem in Appearances)
        {
            dialPadItem.UpdateActivitiesOnFloat();
        }
    }

    public void LogErrorSavingSettings()
    {
        _logService.Error("Updating Cdt Extension Settings Failed.");
        _cdtManager.DisplayError("The settings failed to apply. Please try again.", false);
    }

    /// <summary>
    /// Does nothing unless UpdateProvisionedStatus(true) was called first. When provisioned, it
    /// registers every appearance and then creates the button caches for this extension.
    /// </summary>
    public void Subscribe()
    {
        if (IsProvisioned)
        {
            foreach (var cdtExtensionAppearance in Appearances)
            {
                cdtExtensionAppearance.Register();
            }

            _buttonBoardService.CreateCdtButtonCaches(this);
        }
    }

    /// <summary>
    /// Keeps a reference count across appearances: the manager is told true only on the step from 0
    /// to 1, and false only on the step from 1 to 0. Example: two appearances register (count 2)
    /// and one drops (count 1). The manager is not told, yet IsRegistered becomes false because it
    /// mirrors the latest call. Every drop while provisioned publishes an error notification.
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
            _registeredCount--;
            if (_registeredCount == 0)
            {
                _cdtManager.UpdateRegistry(false);
            }

            if (IsProvisioned)
            {
                _notificationService.Publish("One or more of your line appearances is not registered.", NotificationLevel.Error);
            }
        }
        IsRegistered = _isRegisteredFlagSet = registered;
    }
    public string SocketId {get; set;}

    public ICdtExtensionAppearanceModel GetNextAppearance(IEnumerable<IPage> pages)
    {
        // Gathers the instance ids of this extension's appearances that are already placed on any
        // page.
        var validInstances = pages.SelectMany(p => p.Items).Where(p => p.Item is ICdtExtensionAppearanceModel model && Equals(model.ExtensionViewModel, this)).Select(p => p.Item).OfType<ICdtExtensionAppearanceModel>().Select(p => p.InstanceId);
        // First throws if this model is not in the manager's Extensions.
        var extensionViewModel = _cdtManager.Extensions.First(p => Equals(p, this));
        // Takes the lowest unplaced instance id. Example: with instances 1, 2 and 3, and 1 and 3
        // on pages, the result is 2. If every instance is placed, the empty set yields 0, and the
        // lookup below returns null unless an appearance has instance 0.
        var firstAvailableAppearance = extensionViewModel.Appearances.Select(p => p.InstanceId).Except(validInstances).OrderBy(p => p).FirstOrDefault();
        return extensionViewModel.Appearances.FirstOrDefault(p => p.InstanceId == firstAvailableAppearance);
    }

    /// <summary>
    /// Builds the DTO that every save sends. The names cross over as in the constructor:
    /// DisplayName, which may be a user label, goes to ButtonLabel, and FirmLineDisplayName goes to
    /// DisplayName. Volume, SocketId and the recording option are not written.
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
            Divert = Divert,
            DivertTarget = DivertTarget,
            AllowFloat = AllowFloat,
            CallForwardBusy = CallForwardBusy,
            CallForwardNoAnswer = CallForwardNoAnswer,
            CallForwardNoAnswerNoOfRing= CallForwardNoAnswerNoOfRing,
            RemoteActiveFloat = AllowRemoteActiveFloat
        };
    }

    public ButtonRecordingOption ButtonRecordingOption { get; }

    /// <summary>
    /// Sends the full current DTO, so any other changed settings are saved along with the volume.
    /// </summary>
    private async Task UpdateRingToneVolume()
    {
        CdtUserExtension ex = ToDto();
        await _cdtManager.ExtensionService.SaveAsync(ex);
    }

    [ExcludeFromCodeCoverage]
    public void Dispose()
    {
        foreach (var appearance in Appearances)
        {
            appearance.Dispose();
        }
    }
}
