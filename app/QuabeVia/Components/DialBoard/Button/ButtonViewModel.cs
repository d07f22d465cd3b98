/*
 * Abstract base view model for a dial-pad button tied to one channel. It holds the button's stored
 * record in Button and mirrors its settings into bindable properties. It pushes user toggles to
 * the server through ProtobufService.PutAsync, and toggles that see a failed reply are reverted.
 * It also drives gateway calls for volume, mute, signal and channel subscription, and builds the
 * participant lists shown in context menus. InitializeUserInterface must run first, because it
 * sets Button and UserInfo, which many members dereference; InitializeGateway then loads the
 * volume and sets GatewayInitialized so later volume changes are written to the settings cache.
 * Volume, ToggleMuteButtonVolume and ToggleSilence share _previousVolume, and the three signal
 * methods share one cancellation token source.
 */
namespace QuabeVia.Components.DialBoard.Button
{
    using C9CallTypes.CloudDialTone.Contracts;
    using MineTra.Contracts;
    using MineTra.Contracts.Gateway.Models;
    using DrariRia.Dto;
    using DrameNix.Common.Components.Audio;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Components.ApplicationConfiguration;
    using DrameNix.Common.Components.Notifications;
    using DrameNix.Common.Components.Ringer;
    using DrameNix.Common.DispatcherProvider;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.Models;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Components.ActivityRecord;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.Components.RestCall;
    using DrameNix.Contracts.Pagination;
    using C9StateMachine;
    using QuabeVia.Components.RequestInvitation;
    using QuabeVia.Events;
    using C9Logging.Contracts;
    using C9ButtonBoard.Contracts.Services;
    using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
    using C9CloudHub.Contracts.Services;
    using Prism.Commands;
    using Prism.Events;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using AdvancedSettings;
    using DrameNix.Common.DialPadState.UIClickMode;

    /// <summary>
    /// Subclasses supply connection state, privacy, advanced settings, per-participant ButtonUser
    /// building and reactions to volume and float changes through the abstract members below.
    /// </summary>
    public abstract class ButtonViewModel : DialPadItem, IButtonDialPadItem
    {
        /// <summary>
        /// Volume restored by ToggleSilence when the remembered volume is below 4; the context-menu
        /// quick unmute uses 20 instead.
        /// </summary>
        protected int _defaultVolume = 15;
        /// <summary>
        /// Only AudioDeviceManager is assigned here; the services, commands and collections set by
        /// the full constructor stay null on an instance built this way.
        /// </summary>
        protected ButtonViewModel(IAudioDeviceManager audioDeviceManager)
        {
            AudioDeviceManager = audioDeviceManager;
        }

        #region Logger and Services
        protected readonly ILogService _logService;
        protected readonly IAudioControl _audioControl;
        private bool _deviceInUse;

        protected readonly IButtonBoardService ButtonBoardService;
        protected readonly IApplicationSettingsCacheService ApplicationSettingsCacheService;
        protected readonly IRefreshLoginService RefreshLoginService;
        protected readonly IAssemblyService _assemblyService;
        protected readonly IDispatcherProvider DispatcherProvider;
        /// <summary>
        /// ButtonUsers holds every matched participant, and LoadButtonUsers also puts each of them
        /// into exactly one of the local-group or far-end-group lists.
        /// </summary>
        private ObservableCollection<ButtonUser> _buttonUsers;
        private ObservableCollection<ButtonUser> _farendGroupButtonUSers;
        private ObservableCollection<ButtonUser> _localButtonUsers;
        protected readonly IButtonBoardPreferenceCacheService ButtonBoardPreferenceCacheService;
        public readonly ITaskFactory TaskFactory;
        protected readonly IEventAggregator EventAggregator;
        #endregion


        /// <summary>
        /// Enumerable backing list of Far end users connected to the Channel.
        /// </summary>
        public virtual List<FarEndUserInformation> EndUsers { get; set; }

        private ButtonArr _button;
        private bool _isHandsetOn;
        private bool _float;
        private bool _allowPopupNotification;
        private bool _isButtonMuted;
        protected int _volume;
        protected int _previousVolume;
        private string _buttonContentString;
        private bool _pushToTalk;
        private bool _autoSignal;
        protected bool GatewayInitialized;
        private bool _isGlobalMuteActivated;
        private bool _priority;
        private bool _isWarningToneActivated;
        private LeftRightSearchActions _currentLRSearchAction;
        /// <summary>
        /// Tone name passed to SignalRingBackTone by both InvokeAutoSignal and InvokeSignal.
        /// </summary>
        private const string RingBackTone = "RingBackTone";
        private bool _isMuted;
        private bool _signal;
        private bool _ringtoneSilenced;
        private DateTime _callDurationStartTime;
        private AudioDeviceAvailable _audioDeviceSelected;

        public AudioDeviceAvailable AudioDeviceSelected { get => _audioDeviceSelected; set => SetProperty(ref _audioDeviceSelected, value); }
        /// <summary>
        /// An iterator, so EnableExtraDevice is read again on each enumeration; OTGDevice is
        /// offered only while extra devices are enabled, the same condition
        /// SelectAudioDeviceFromButton checks.
        /// </summary>
        public IEnumerable<AudioDeviceAvailable> AudioDevicesAvailable
        {
            get
            {
                yield return AudioDeviceAvailable.Default;
                yield return AudioDeviceAvailable.Headset;
                yield return AudioDeviceAvailable.ShadowConnect;
                if (AudioDeviceManager.EnableExtraDevice)
                {
                    yield return AudioDeviceAvailable.OTGDevice;
                }
            }
        }

        /// <summary>
        /// Set by the Volume setter, true exactly when the applied volume is 0;
        /// ToggleMuteButtonVolume reads it to decide between muting and restoring.
        /// </summary>
        public bool IsButtonMuted { get => _isButtonMuted; protected set => SetProperty(ref _isButtonMuted, value); }
        private bool _isGatewayButton;
        /// <summary>
        /// Compared against a session's Mic field in UpdatedPushToTalk and also used as the "on"
        /// word in the priority log.
        /// </summary>
        private const string MIC_ON = "on";
        /// <summary>
        /// ON and OFF are the rOpt values written into the call record string.
        /// </summary>
        private const string ON = "1";
        private const string OFF = "0";

        public abstract void ShowAdvancedSettings();
        public abstract void ApplySettings(Settings settings);
        /// <summary>
        /// Called from the Volume setter after _previousVolume holds the old value and before the
        /// settings cache and gateway are updated.
        /// </summary>
        protected abstract void VolumeChanged(int oldVolume, int newVolume);
        /// <summary>
        /// LoadButtonUsers passes null info for participants with CType 6, and
        /// ShowSubscribersFromSOUpdate passes a BtnInfo carrying only FirstName.
        /// </summary>
        protected abstract ButtonUser GetButtonUser(Session session, DrameNix.Common.Models.Groups.BtnInfo info);
        /// <summary>
        /// Called by UpdatedPushToTalk only when the user's own session was found in the socket
        /// object.
        /// </summary>
        protected abstract void SetDeviceFromSo(Session session);
        public abstract void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null);
        public abstract bool IsOffline { get; }
        public abstract IConnectionState GetCurrentState();
        public abstract IConnectionState GetPreviousState();
        public abstract IConnectionState ConnectionState { get; }
        public abstract bool GetPrivacy();
        public abstract void UpdateActivitiesOnFloat();
        public abstract bool GetIsReadyForCallWell();

        public IPaginationFloatManager PaginationFloatManager { get; }

        /// <summary>
        /// Full constructor: it stores the services, creates the empty user collections and wires
        /// the commands. The four context-menu commands differ only in the (callWell,
        /// dotsContextMenu) pair they pass to OnMouseRight: (false,false), (false,true),
        /// (true,false) and (true,true).
        /// </summary>
        protected ButtonViewModel(
            ILogService logService,
            IGatewayService gatewayService,
            IAudioControl audioControl,
            IButtonBoardService buttonBoardService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IRefreshLoginService refreshLoginService,
            IAssemblyService assemblyService,
            IButtonStore buttonStore,
            IWaveFileExpirationManager waveFileExpirationManager,
            IAudioDeviceManager audioDeviceManager,
            IInvitationService invitationService,
            IDispatcherProvider dispatcherProvider,
            ITaskFactory taskFactory,
            IProtobufService protobufService,
            IEventAggregator eventAggregator,
            INotificationService notificationService,
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
            ICloudHubService cloudHubService,
            IPaginationFloatManager paginationFloatManager,
            IUIClickModeService uiClickModeService
            )
        {
            _logService = logService;
            ButtonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
            UIClickModeService = uiClickModeService;
            _audioControl = audioControl;
            ButtonBoardService = buttonBoardService;
            ApplicationSettingsCacheService = applicationSettingsCacheService;
            UserPreferenceCacheService = userPreferenceCacheService;
            RefreshLoginService = refreshLoginService;
            _assemblyService = assemblyService;
            // OnWaveFileExpired is virtual and empty here, so the subscription only matters for
            // subclasses that override it.
            waveFileExpirationManager.WaveFileExpired += OnWaveFileExpired;
            // The collections are created up front so LoadButtonUsers can Clear and Add without
            // null checks.
            Participants = new ObservableCollection<Session>();
            ButtonUsers = new ObservableCollection<ButtonUser>();
            LocalGroupButtonUsers = new ObservableCollection<ButtonUser>();
            FarEndGroupButtonUsers = new ObservableCollection<ButtonUser>();
            GatewayService = gatewayService;
            AudioDeviceManager = audioDeviceManager;
            MouseRightCommand = new DelegateCommand(() => OnMouseRight(false, false));
            DotsOpenContextMenuCommand = new DelegateCommand(() => OnMouseRight(false, true));
            ButtonStore = buttonStore;
            InvitationService = invitationService;
            // The lambda returns the Task from ToggleAutoSignal and the command discards it, so
            // the command returns before the server reply arrives and any rollback runs later.
            AutoSignalCommand = new DelegateCommand(() => ToggleAutoSignal());
            DispatcherProvider = dispatcherProvider;
            ProtobufService = protobufService;
            NotificationService = notificationService;
            CloudHubService = cloudHubService;
            TaskFactory = taskFactory;
            EventAggregator = eventAggregator;
            PaginationFloatManager = paginationFloatManager;
            ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);
            OpenContextMenuCommand = new DelegateCommand(() => OnMouseRight(true, false));
            CallwellDotsOpenContextMenuCommand = new DelegateCommand(() => OnMouseRight(true, true));
            ToggleFloatCommand = new DelegateCommand(() => ToggleFloat());
            ToggleMuteCommand = new DelegateCommand(ToggleMuteChannel);
            ToggleMuteButtonVolumeCommand = new DelegateCommand(ToggleMuteButtonVolume);
        }

        public IUserPreferenceCacheService UserPreferenceCacheService { get; }
        public IButtonStore ButtonStore { get; }

        public ICommand ToggleMuteCommand { get; }
        public ICommand ToggleMuteButtonVolumeCommand { get; }

        /// <summary>
        /// Flips IsLatching locally first so the UI reacts at once, then sends a PUT carrying only
        /// the button Id and the new flag. On a non-success status the flag is flipped back; for
        /// example, false becomes true, the PUT fails, LogSettingsResult shows the error and
        /// IsLatching returns to false. The KPI entry is written only on success.
        /// </summary>
        protected override async Task ToggleIsLatching()
        {
            IsLatching = !IsLatching;

            var userButtonArr = new userButtonArr()
            {
                Id = Button.Id,
                IsLatching = IsLatching
            };

            // The same action and cmd parameters are sent by every settings PUT in this class.
            var headers = new Dictionary<string, string>
            {
                { "action", "user" },
                { "cmd", "V3Button"}
            };

            var response = await ProtobufService.PutAsync<userButtonArrList>(parameters: headers,
                                                                              data: userButtonArr);

            // Runs before the rollback, so the failure is logged and the user is notified
            // whichever setting was involved.
            LogSettingsResult(response);

            if (!response.IsSuccessStatusCode)
            {
                IsLatching = !IsLatching;
            }
            else if (IsLatching)
            {
                _logService.Kpi("Button behavior set to Latching through context menu.");
            }
            else
            {
                _logService.Kpi("Button behavior set to Momentary through context menu.");
            }
        }

        /// <summary>
        /// Same optimistic toggle-and-revert pattern as ToggleIsLatching. Because the AutoSignal
        /// setter syncs Button.AutoSignal on every real change, the revert also restores
        /// Button.AutoSignal.
        /// </summary>
        private async Task ToggleAutoSignal()
        {
            AutoSignal = !AutoSignal;

            var userButtonArr = new userButtonArr()
            {
                Id = Button.Id,
                AutoSignal = AutoSignal
            };

            var headers = new Dictionary<string, string>
            {
                { "action", "user" },
                { "cmd", "V3Button"}
            };

            var response = await ProtobufService.PutAsync<userButtonArrList>(parameters: headers,
                                                                              data: userButtonArr);

            LogSettingsResult(response);

            if (!response.IsSuccessStatusCode)
            {
                AutoSignal = !AutoSignal;
            }
        }

        public ICommand ToggleFloatCommand { get; }

        public override bool CanSearchResultToggle { get { return true; } }

        /// <summary>
        /// Optimistic toggle with rollback. The AllowFloat setter logs a KPI entry and calls
        /// UpdateActivitiesOnFloat on each real change, so a failed PUT runs both twice: once for
        /// the flip and once for the revert.
        /// </summary>
        public async Task ToggleFloat()
        {
            AllowFloat = !AllowFloat;

            var userButtonArr = new userButtonArr()
            {
                Id = Button.Id,
                AllowFloat = AllowFloat
            };

            var headers = new Dictionary<string, string>
            {
                { "action", "user" },
                { "cmd", "V3Button"}
            };

            var response = await ProtobufService.PutAsync<userButtonArrList>(parameters: headers,
                                                                              data: userButtonArr);

            LogSettingsResult(response);

            if (!response.IsSuccessStatusCode)
            {
                AllowFloat = !AllowFloat;
            }
        }

        public ICommand ShowAdvancedSettingsCommand { get; set; }
        public ICommand OpenContextMenuCommand { get; }
        public ICommand CallwellDotsOpenContextMenuCommand { get; }
        public IInvitationService InvitationService { get; set; }
        public IProtobufService ProtobufService { get; }
        public INotificationService NotificationService { get; }
        public ICloudHubService CloudHubService { get; }

        public bool IsGlobalMuteActivated
        {
            get { return _isGlobalMuteActivated; }
            set { SetProperty(ref _isGlobalMuteActivated, value); }
        }
        /// <summary>
        /// Pushes to CloudHubService only when the new value also differs from Button.Priority.
        /// Assigning Priority = Button.Priority during InitializeUserInterface therefore updates
        /// the field without logging or pushing.
        /// </summary>
        public bool Priority
        {
            get { return _priority; }
            set
            {
                if (SetProperty(ref _priority, value) && Button.Priority != value)
                {
                    _logService.Kpi("Priority toggled " + (value ? MIC_ON : "off"));
                    Button.Priority = value;
                    CloudHubService.UpdateButton(this, false);
                }
            }
        }
        /// <summary>
        /// Cleared by the PushToTalk setter whenever push-to-talk is set to false.
        /// </summary>
        public bool ForceLatched { get; set; }
        public ObservableCollection<ButtonUser> ButtonUsers
        {
            get => _buttonUsers;
            set => SetProperty(ref _buttonUsers, value);
        }

        public ObservableCollection<ButtonUser> LocalGroupButtonUsers
        {
            get => _localButtonUsers;
            set => SetProperty(ref _localButtonUsers, value);
        }

        public ObservableCollection<ButtonUser> FarEndGroupButtonUsers
        {
            get => _farendGroupButtonUSers;
            set => SetProperty(ref _farendGroupButtonUSers, value);
        }

        public ICommand AutoSignalCommand { get; }
        public bool IsWarningToneActivated { get { return _isWarningToneActivated; } set { SetProperty(ref _isWarningToneActivated, value); } }
        public DateTime CallDurationStartTime { get { return _callDurationStartTime; } set { SetProperty(ref _callDurationStartTime, value); } }

        public ICommand MouseRightCommand { get; }
        public ICommand DotsOpenContextMenuCommand { get; }
        public UserInfo UserInfo { get; set; }
        public ButtonArr Button { get { return _button; } set { SetProperty(ref _button, value); } }
        public IGatewayService GatewayService { get; }
        public IAudioDeviceManager AudioDeviceManager { get; }

        /// <summary>
        /// Registration or unregistration with CloudHubService happens only on a real change, and
        /// only for Normal or PushToTalk call types; the new value is passed on.
        /// </summary>
        public bool IsGatewayButton
        {
            get => _isGatewayButton;
            set
            {
                if (SetProperty(ref _isGatewayButton, value))
                {
                    if (CallType is CallType.Normal or CallType.PushToTalk)
                    {
                        CloudHubService.RegisterGatewayButton(this, value);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the button is a gateway button, so the signal methods below reach
        /// the gateway only for such buttons.
        /// </summary>
        public void SetSignal(bool signal)
        {
            if (IsGatewayButton)
            {
                GatewayService.PushToSignal(C9RefNum, signal);
            }
        }

        public bool RingtoneSilenced { get => _ringtoneSilenced; protected set => SetProperty(ref _ringtoneSilenced, value); }
        public bool Signal { get { return _signal; } set { SetProperty(ref _signal, value); } }

        /// <summary>
        /// The Button.AutoSignal comparison keeps the stored record in step with the property
        /// without rewriting it when both already agree.
        /// </summary>
        public bool AutoSignal
        {
            get => _autoSignal;
            set
            {
                if (SetProperty(ref _autoSignal, value) && Button.AutoSignal != value)
                {
                    Button.AutoSignal = value;
                }
            }
        }

        /// <summary>
        /// Changes sourced from Button itself, as in InitializeUserInterface, skip the KPI log and
        /// UpdateActivitiesOnFloat because Button.AllowFloat already equals the value.
        /// </summary>
        public override bool AllowFloat
        {
            get => _float;
            set
            {
                if (SetProperty(ref _float, value) && Button.AllowFloat != value)
                {
                    _logService.Kpi("Float Toggle " + (value ? "On" : "Off") + " used");
                    Button.AllowFloat = value;
                    UpdateActivitiesOnFloat();
                }
            }
        }

        public virtual bool AllowPopupNotification
        {
            get => _allowPopupNotification;
            set
            {
                if (SetProperty(ref _allowPopupNotification, value) && Button.AllowPopupNotification != value)
                {
                    Button.AllowPopupNotification = value;
                }
            }
        }

        public ObservableCollection<Session> Participants { get; set; }

        /// <summary>
        /// Each real change pushes an update to CloudHubService with true as the second argument;
        /// Priority passes false. SetOffline clearing the string also triggers this push.
        /// </summary>
        public override string ButtonContentString
        {
            get => _buttonContentString;
            set
            {
                if (SetProperty(ref _buttonContentString, value))
                {
                    CloudHubService.UpdateButton(this, true);
                }
            }
        }

        /// <summary>
        /// ForceLatched is cleared on any assignment of false, even when PushToTalk was already
        /// false.
        /// </summary>
        public bool PushToTalk
        {
            get => _pushToTalk;
            set
            {
                SetProperty(ref _pushToTalk, value);
                if (!value) ForceLatched = false;
            }
        }

        /// <summary>
        /// Clamps to 0 to 30, so 45 becomes 30 and -3 becomes 0. Only a real change records the old
        /// value in _previousVolume, notifies the subclass and sets the gateway channel volume. The
        /// settings cache is written only after GatewayInitialized is set, so the value
        /// InitializeGateway has just read is not written back. IsButtonMuted follows whether the
        /// result is 0.
        /// </summary>
        public virtual int Volume
        {
            get => _volume;
            set
            {
                var volume = Math.Max(0, Math.Min(30, value));
                var oldVolume = _volume;
                if (SetProperty(ref _volume, volume))
                {
                    _previousVolume = oldVolume;

                    VolumeChanged(_previousVolume, _volume);
                    if (GatewayInitialized)
                    {
                        SetVolumeOnSettings();
                    }
                    GatewayService.SetChannelVolume(Button.C9RefNum, Volume);
                    IsButtonMuted = (volume == 0);
                }
            }
        }

        /// <summary>
        /// GetVolume and SetVolume are the virtual entry points ToggleSilence uses, so subclasses
        /// can redirect where silence reads and writes volume.
        /// </summary>
        public virtual int GetVolume()
        {
            return Volume;
        }

        public virtual void SetVolume(int volume)
        {
            Volume = volume;
        }

        /// <summary>
        /// Each real change pushes a button update to CloudHubService. ToggleMuteChannel does not
        /// assign this property; it only asks the gateway to mute.
        /// </summary>
        public bool IsMuted
        {
            get => _isMuted;
            set
            {
                if (SetProperty(ref _isMuted, value))
                {
                    CloudHubService.UpdateButton(this, true);
                }
            }
        }

        /// <summary>
        /// Recomputed on each read from the stored recording option and the user preference cache.
        /// </summary>
        public ButtonRecordingOption ButtonRecordingOption => _button.RecordingOption.ToButtonRecordingOption(UserPreferenceCacheService);

        /// <summary>
        /// True for RecordOnButtonPress and StartRecordingOnLogin; feeds the channel subscription
        /// in InitializeGateway and the rOpt field of the call record string.
        /// </summary>
        public bool InitiallyRecorded
        {
            get => ButtonRecordingOption == ButtonRecordingOption.RecordOnButtonPress
                || ButtonRecordingOption == ButtonRecordingOption.StartRecordingOnLogin;
        }

        /// <summary>
        /// Requests the opposite of the current IsMuted from the gateway for this button's
        /// reference number.
        /// </summary>
        protected virtual void ToggleMuteChannel()
        {
            GatewayService.MuteChannel(C9RefNum, !IsMuted);
        }

        /// <summary>
        /// Quick mute saves the current volume and sets 0; for example, volume 12 stores 12 and
        /// mutes. Quick unmute restores the saved value, or 20 when the saved value is below 1,
        /// then zeroes the saved value; the setter has already stored the old 0 there, so both
        /// paths agree.
        /// </summary>
        private void ToggleMuteButtonVolume()
        {
            if (IsButtonMuted)
            {
                Volume = _previousVolume < 1 ? 20 : _previousVolume;
                _previousVolume = 0;
                _logService.Kpi("Quick unmute used on volume slider in context menu");
            }
            else
            {
                _previousVolume = Volume;
                Volume = 0;
                _logService.Kpi("Quick mute used on volume slider in context menu");
            }
        }
        /// <summary>
        /// Reads through Button, so it throws a NullReferenceException if used before
        /// InitializeUserInterface assigns Button.
        /// </summary>
        public override string C9RefNum => Button.C9RefNum;
        protected virtual string CallHistoryLabel => ButtonLabel;

        public bool IsHandsetOn
        {
            get => _isHandsetOn;
            set => SetProperty(ref _isHandsetOn, value);
        }

        public bool DeviceInUse
        {
            get => _deviceInUse;
            protected set => SetProperty(ref _deviceInUse, value);
        }

        /// <summary>
        /// IsBusy and WasBusy default to false, so StateChangeAffectsRecording returns false unless
        /// a subclass overrides them.
        /// </summary>
        public virtual bool IsBusy => false;

        public virtual bool WasBusy => false;

        public LeftRightSearchActions CurrentLRSearchAction
        {
            get => _currentLRSearchAction;
            set => SetProperty(ref _currentLRSearchAction, value);
        }

        [ExcludeFromCodeCoverage]
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Fetches button information asynchronously, then marshals the rebuild onto the dispatcher
        /// because the collections are bound to the UI. A reply with no data leaves all three lists
        /// untouched. Each participant is matched to a BtnInfo by Username equal to Unamef, except
        /// CType 6 participants, which get null info. Unmatched participants and those whose Gid
        /// does not parse as an integer are dropped.
        /// </summary>
        public virtual void LoadButtonUsers()
        {
            InvitationService.GetButtonInformationAsync(C9RefNum).ContinueWith(task =>
            {
                if (task.IsCompleted && task.Result.IsSuccessStatusCode && task.Result.Data.Any())
                {
                    DispatcherProvider.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        ButtonUsers.Clear();
                        LocalGroupButtonUsers.Clear();
                        FarEndGroupButtonUsers.Clear();
                        // Keyed by ButtonUser, so a user that compares equal to an earlier one
                        // overwrites its local flag instead of being listed twice.
                        var buildButtonUsers = new Dictionary<ButtonUser, bool>();
                        var btnInfos = task.Result.Data.ToList();
                        foreach (var participant in Participants)
                        {
                            ButtonUser buttonUser = null;
                            if (participant.CType == 6)
                            {
                                buttonUser = GetButtonUser(participant, null);
                            }
                            else
                            {
                                var btnInfo = btnInfos.FirstOrDefault(d => d.Username == participant.Unamef);
                                if (btnInfo != null)
                                {
                                    buttonUser = GetButtonUser(participant, btnInfo);
                                }
                            }

                            if (buttonUser != null && int.TryParse(participant.Gid, out int gid))
                            {
                                // Local when the participant's group id equals the button's group;
                                // for example, Gid "12" with GroupId 12 is local, and Gid "7" is
                                // far end.
                                buildButtonUsers[buttonUser] = (gid == Button.GroupId);
                            }
                        }
                        // Sorted by Name; each user goes into ButtonUsers and into exactly one of
                        // the two group lists.
                        foreach (var kvp in buildButtonUsers.OrderBy(k => k.Key.Name))
                        {
                            ButtonUsers.Add(kvp.Key);
                            if (kvp.Value)
                            {
                                LocalGroupButtonUsers.Add(kvp.Key);
                            }
                            else
                            {
                                FarEndGroupButtonUsers.Add(kvp.Key);
                            }
                        }
                    }));
                }
            });
        }


        /// <summary>
        /// The favorites check takes precedence over the callWell flag when choosing the KPI
        /// message. Every context-menu open then reloads button users from the server.
        /// </summary>
        protected virtual void OnMouseRight(bool callWell = false, bool dotsContextMenu = false)
        {
            if (PaginationFloatManager.IsOnFavorites(this))
            {
                _logService.Kpi("Right Click Favorite used");
            }
            else if (callWell)
            {
                if (dotsContextMenu)
                {
                    _logService.Kpi("The three dots on Call Well were used to open context menu.");
                }
                else
                {
                    _logService.Kpi("Right Click Call Well used");
                }
            }
            else
            {
                if (dotsContextMenu)
                {
                    _logService.Kpi("The three dots on the button were used to open context menu.");
                }
                else
                {
                    _logService.Kpi("Right Click Button used");
                }
            }

            LoadButtonUsers();
        }

        /// <summary>
        /// Rebuilds only ButtonUsers from Participants, sorted by Uname, with a BtnInfo whose
        /// FirstName is the user name; the group lists are not touched.
        /// </summary>
        private void ShowSubscribersFromSOUpdate()
        {
            ButtonUsers.Clear();
            foreach (var participant in Participants.OrderBy(p => p.Uname))
            {
                ButtonUsers.Add(GetButtonUser(participant, new DrameNix.Common.Models.Groups.BtnInfo { FirstName = participant.Uname }));
            }
        }

        /// <summary>
        /// Excludes sessions whose Fname is "Gateway" and the current user's own session, both
        /// compared case-insensitively, and returns the remaining user names.
        /// </summary>
        protected IList<string> GetCurrentSubscribers(SocketObject socketObject)
        {
            return socketObject.Sessions
                               .Where(x => !x.Fname.Equals("Gateway", StringComparison.InvariantCultureIgnoreCase))
                               .Where(x => !x.Id.Equals(UserInfo.SessionId, StringComparison.InvariantCultureIgnoreCase))
                               .Select(x => x.Uname).ToList();
        }

        /// <summary>
        /// Uses a different threshold than the quick unmute: a remembered volume below 4 restores
        /// _defaultVolume (15). For example, a remembered 3 gives 15 and a remembered 10 gives 10.
        /// Silencing through SetVolume(0) lets the setter store the old volume, so the next toggle
        /// restores it.
        /// </summary>
        public void ToggleSilence()
        {
            if (GetVolume() == 0)
            {
                SetVolume(_previousVolume < 4 ? _defaultVolume : _previousVolume);
            }
            else
            {
                SetVolume(0);
            }
        }

        /// <summary>
        /// A success status does nothing; a failure logs the status and message and publishes an
        /// error notification to the user.
        /// </summary>
        public void LogSettingsResult(StatusResponse<userButtonArrList> response)
        {
            if (!response.IsSuccessStatusCode)
            {
                _logService.Error($"Updating Settings Failed through Protobuf. status={response.Status} message={response.StatusMsg}");
                NotificationService.Publish("The settings failed to apply. Please try again.", NotificationLevel.Error);
            }
        }

        /// <summary>
        /// UserInfo and Button must be assigned before the property copies, because those setters
        /// compare against Button. Values copied from Button match it, so Priority and AllowFloat
        /// neither log nor push updates. The audio device is chosen last from the stored
        /// preference.
        /// </summary>
        public virtual void InitializeUserInterface(UserInfo userInfo, ButtonArr buttonArr)
        {
            UserInfo = userInfo;
            Button = buttonArr;
            ButtonLabel = Button.ButtonLabel;
            AllowFloat = Button.AllowFloat;
            AllowPopupNotification = Button.AllowPopupNotification;
            IsLatching = buttonArr.IsLatching;
            AutoSignal = Button.AutoSignal;
            Priority = Button.Priority;
            SelectAudioDeviceFromButton();
        }

        /// <summary>
        /// A stored OTG preference while extra devices are disabled falls back to Default and is
        /// persisted; the returned task is not awaited here. Any other preference is applied
        /// locally without a server call.
        /// </summary>
        private void SelectAudioDeviceFromButton()
        {
            var audioDevicePreferred = Button.AudioDevicePreferred.ToAudioDeviceAvailable();

            if (audioDevicePreferred == AudioDeviceAvailable.OTGDevice && !AudioDeviceManager.EnableExtraDevice)
            {
                ResetAudioDeviceSelected();
                return;
            }

            AudioDeviceSelected = audioDevicePreferred;
        }

        /// <summary>
        /// Sets Default locally before the PUT and keeps it even if the PUT fails; unlike the
        /// toggles, only the failure notification follows.
        /// </summary>
        public async Task ResetAudioDeviceSelected()
        {
            AudioDeviceSelected = AudioDeviceAvailable.Default;

            var userButtonArr = new userButtonArr()
            {
                Id = Button.Id,
                AudioDevicePreferred = AudioDeviceSelected.ToAudioDevicePreferred()
            };

            var headers = new Dictionary<string, string>
            {
                { "action", "user" },
                { "cmd", "V3Button"}
            };

            var response = await ProtobufService.PutAsync<userButtonArrList>(parameters: headers,
                data: userButtonArr);

            LogSettingsResult(response);
        }

        /// <summary>
        /// Subscribers receive the button's reference number together with its current label.
        /// </summary>
        public void ButtonLabelChanged()
        {
            EventAggregator.GetEvent<ButtonLabelChanged>()
                .Publish(new ButtonLabelChangeInfo(C9RefNum, ButtonLabel));
        }

        /// <summary>
        /// Volume is assigned while GatewayInitialized is still false, so the value just read is
        /// not written back to the settings cache, though the gateway channel volume is still set
        /// on a change. A stored volume of 0 marks the ringtone silenced. With initGateway false
        /// the subscription is skipped, but the button is still marked initialized.
        /// </summary>
        public virtual void InitializeGateway(bool globalMute, bool privacy, bool enableAudiohistory, bool initGateway = true)
        {
            Volume = GetVolumeFromSettings();
            RingtoneSilenced = Volume == 0;
            if (initGateway)
            {
                GatewayService.SubscribeToChannel(Button, Volume, globalMute, privacy, enableAudiohistory, InitiallyRecorded, false);
            }
            GatewayInitialized = true;
        }

        /// <summary>
        /// Defaults to 20 when the settings cache, its volume list or a matching entry is missing.
        /// The entry is matched by Name equal to the button's reference number, and the Volume
        /// setter later clamps it, so a stored 40 becomes 30.
        /// </summary>
        protected virtual int GetVolumeFromSettings()
        {
            int volume = 20;
            var settings = ApplicationSettingsCacheService?.ButtonVolumes?.FirstOrDefault(x => x.Name.Equals(Button.C9RefNum));
            if (settings != null)
            {
                volume = settings.Volume;
            }
            return volume;
        }

        [ExcludeFromCodeCoverage]
        public virtual void UnsubscribeFromChannel()
        {
            GatewayService.UnsubscribeFromChannel(Button);
        }

        [ExcludeFromCodeCoverage]
        public virtual void SoUpdated(SocketObject socketObject)
        {
        }

        public virtual void AudioConnected()
        {
        }

        /// <summary>
        /// Finds the user's own session by user name, compared case-insensitively, and by session
        /// id, compared exactly. Push-to-talk is on only when Mic is exactly "on", and the handset
        /// is on when Hdst is "hnon". If no session matches, nothing changes and SetDeviceFromSo is
        /// not called.
        /// </summary>
        public void UpdatedPushToTalk(SocketObject socketObject)
        {
            Session session = socketObject.Sessions.FirstOrDefault(x => x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase) && x.Id.Equals(UserInfo.SessionId));

            if (session != null)
            {
                PushToTalk = session.Mic.Equals(MIC_ON);
                IsHandsetOn = !string.IsNullOrEmpty(session?.Hdst) && session.Hdst.Equals("hnon");
            }
            else
            {
                return;
            }

            SetDeviceFromSo(session);
        }

        /// <summary>
        /// Shared by InvokeAutoSignal, InvokeSignal and StopSignal. Each new signal cancels and
        /// disposes the previous source, so an older pending stop cannot cut the new signal short
        /// through its token.
        /// </summary>
        private CancellationTokenSource _signalCancellationTokenSource;

        /// <summary>
        /// Returns early when auto-signal is off or a signal is already active. It plays the
        /// ring-back tone, blocks the calling thread for 1000 ms, turns the gateway signal on, and
        /// schedules StopSignal 4000 ms later with the current token. Timeline: tone at 0 s, signal
        /// on at 1 s, stop scheduled for about 5 s.
        /// </summary>
        protected void InvokeAutoSignal(ISoundPlayer soundPlayer)
        {
            if (!AutoSignal || Signal)
            {
                return;
            }

            _signalCancellationTokenSource?.Cancel();
            _signalCancellationTokenSource?.Dispose();
            _signalCancellationTokenSource = new CancellationTokenSource();

            soundPlayer.PlayRingBack(AudioDeviceType, new SignalRingBackTone(RingBackTone, RingCadence.Single, 100, C9RefNum, AudioDeviceType));
            TaskFactory.Delay(TimeSpan.FromMilliseconds(1000)).Wait();

            SetSignal(true);
            _logService.Debug($"Auto Signal On for button {ButtonLabel}");


            TaskFactory.DelayAndContinue(TimeSpan.FromMilliseconds(4000), _signalCancellationTokenSource.Token, (t) =>
            {
                StopSignal(soundPlayer);
                _logService.Debug($"Auto Signal Off for button {ButtonLabel}");
            });
        }

        /// <summary>
        /// Like InvokeAutoSignal, but gated on PushToTalk and with no blocking wait: the tone and
        /// the signal start together, and the stop is scheduled 4000 ms later.
        /// </summary>
        protected void InvokeSignal(ISoundPlayer soundPlayer)
        {
            if (!PushToTalk || Signal)
            {
                return;
            }

            _signalCancellationTokenSource?.Cancel();
            _signalCancellationTokenSource?.Dispose();
            _signalCancellationTokenSource = new CancellationTokenSource();

            soundPlayer.PlayRingBack(AudioDeviceType, new SignalRingBackTone(RingBackTone, RingCadence.Single, 100, C9RefNum, AudioDeviceType));

            SetSignal(true);
            _logService.Debug($"Signal On for button {ButtonLabel}");

            TaskFactory.DelayAndContinue(TimeSpan.FromMilliseconds(4000), _signalCancellationTokenSource.Token, (t) =>
            {
                StopSignal(soundPlayer);
                _logService.Debug($"Signal Off for button {ButtonLabel}");
            });
        }

        /// <summary>
        /// Cancels any pending scheduled stop but leaves disposal to the next Invoke call. The
        /// sound is stopped only when forceStopSound is true. None of the three signal methods
        /// assign the Signal property.
        /// </summary>
        protected void StopSignal(ISoundPlayer soundPlayer, bool forceStopSound = false)
        {
            _signalCancellationTokenSource?.Cancel();

            SetSignal(false);
            if (forceStopSound)
            {
                soundPlayer.StopNotification(C9RefNum);
            }
        }

        /// <summary>
        /// A null session or user name gives an empty string. A name starting with "c9conf_" with
        /// CType 4 or 5 shows as "Shared Line"; for example, "c9conf_x" with CType 6 is returned
        /// unchanged.
        /// </summary>
        protected virtual string GetName(Session x)
        {
            if (x?.Uname == null)
            {
                return "";
            }
            if (x.Uname.StartsWith("c9conf_") && (x.CType == 4 || x.CType == 5))
            {
                return "Shared Line";
            }
            return x.Uname;
        }

        protected void SetVolumeOnSettings()
        {
            var buttonVolume = ApplicationSettingsCacheService.ButtonVolumes.FirstOrDefault(x => x.Name.Equals(Button.C9RefNum));

            if (buttonVolume == null)
            {
                buttonVolume = new ButtonVolume
                {
                    Name = Button.C9RefNum,
                    Volume = Volume
                };
                ApplicationSettingsCacheService.ButtonVolumes.Add(buttonVolume);
            }

            buttonVolume.Volume = Volume;
        }

        /// <summary>
        /// Builds comma-separated key=value pairs: session, VC ids, rOpt as "1" or "0", assembly
        /// version, and the local UTC offset at the moment of the call. For sVC and iCM button
        /// types it only logs a warning and returns an empty string.
        /// </summary>
        public string GenerateCallRecordString(string callRecordId)
        {
            string recording = InitiallyRecorded ? ON : OFF;
            var callRecordString = $"ucID={callRecordId},usID={UserInfo.SessionId},vcID={Button.VcId}" +
                       $",vcInst={Button.VcInstId},rOpt={recording},ver={_assemblyService.GetArVersion()}" +
                       $",utcOffset={TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now)}";

            switch (Button.VcType)
            {
                case "sVC":
                    _logService.Warn("GenerateCallRecordString should be handled by the RingdownActivityRecordService");
                    return string.Empty;

                case "iCM":
                    _logService.Warn("GenerateCallRecordString should be handled by the IntercomActivityRecordService");
                    return string.Empty;

                default:
                    return callRecordString;
            }
        }

        public virtual void OnWaveFileExpired(object sender, WaveFileExpiredArgs args)
        {
        }

        public override string ToString()
        {
            return $"Label: {ButtonLabel}, C9Ref: {C9RefNum}, Ptt: {PushToTalk}";
        }

        /// <summary>
        /// Uses the VC instance id as the identifier string.
        /// </summary>
        public virtual string ArIdentifier => Button.VcInstId.ToString();

        public virtual void TerminateComplianceOnButtonDeletion()
        {

        }

        /// <summary>
        /// True only when the busy state changed between the previous and current state.
        /// </summary>
        public virtual bool StateChangeAffectsRecording()
        {
            return WasBusy != IsBusy;
        }

        /// <summary>
        /// Only subclasses can set this flag.
        /// </summary>
        public bool CanAddIntoActivity { get; protected set; }

        /// <summary>
        /// Unsubscribes first, then clears the content string; that change pushes a button update
        /// to CloudHubService.
        /// </summary>
        public virtual void SetOffline()
        {
            UnsubscribeFromChannel();
            ButtonContentString = string.Empty;

        }
    }
}
