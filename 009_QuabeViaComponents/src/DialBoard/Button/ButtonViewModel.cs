/*
 * Abstract base view model for one dial board button. It keeps the server-side ButtonArr record in
 * step with bindable properties and pushes changes to the gateway service, the cloud hub service
 * and a protobuf settings endpoint. InitializeUserInterface copies the ButtonArr into properties
 * first. InitializeGateway then loads the stored volume, subscribes the channel and sets
 * GatewayInitialized, after which volume changes are also written to the settings cache. The float
 * and auto-signal toggles change the property first, send a PUT and flip it back if the PUT fails.
 * Subclasses supply connection state, settings dialogs, reactions to volume changes and how a
 * session becomes a ButtonUser.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using C9ButtonBoard.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.ButtonBoardConfiguration;
using DrameNix.Common.Components.ChannelActivity;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.DiagnosticsActivity;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.Pbx;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Events;
using Google.Protobuf;
using Prism.Commands;
using Prism.Events;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using C9Logging.Contracts;
using IButtonStore = DrameNix.Common.DialPadState.IButtonStore;

namespace QuabeVia.Components.DialBoard.Button
{
    /// <summary>
    /// Subclasses implement the abstract members for state, settings, diagnostics and device
    /// handling. The setters here compare against Button, so Button must be assigned before
    /// Priority, AutoSignal, AllowFloat, AllowPopupNotification or Volume are set.
    /// </summary>
    public abstract class ButtonViewModel : DialPadItem, IButtonViewModel
    {
        /// <summary>
        /// Compared exactly against a session's Mic value in UpdatedPushToTalk. It is also reused
        /// as the "on" word in the Priority KPI log text.
        /// </summary>
        private const string MIC_ON = "on";
        /// <summary>
        /// ON and OFF become the rOpt flag in GenerateCallRecordString, chosen by
        /// InitiallyRecorded.
        /// </summary>
        private const string ON = "1";
        private const string OFF = "0";
        private bool _isHandsetOn = false;

        private string _buttonContentString;
        private bool _pushToTalk;
        protected int _volume;
        private bool _isGlobalMuteActivated;
        private bool _isWarningToneActivated;
        /// <summary>
        /// Tone name passed to every SignalRingBackTone played by InvokeSignal and
        /// InvokeAutoSignal.
        /// </summary>
        private const string RingBackTone = "RingBackTone";

        private bool _isGatewayButton;

        private bool _signal;
        private DateTime _callDurationStartTime;

        public virtual List<FarEndUserInformation> EndUsers { get; set; }

        private readonly IAssemblyService _assemblyService;
        protected readonly IAudioControl _audioControl;

        private bool _deviceInUse;

        private ObservableCollection<ButtonUser> _buttonUsers;
        private ObservableCollection<ButtonUser> _farendGroupButtonUSers;
        private ObservableCollection<ButtonUser> _localButtonUsers;
        private ButtonArr _button;
        private bool _float;
        protected readonly IApplicationSettingsCacheService ApplicationSettingsCacheService;
        protected readonly IRefreshLoginService RefreshLoginService;
        protected readonly IButtonBoardService ButtonBoardService;
        protected readonly ILogService _logService;
        protected readonly IDispatcherProvider DispatcherProvider;
        protected readonly IButtonBoardPreferenceCacheService ButtonBoardPreferenceCacheService;
        public readonly ITaskFactory TaskFactory;
        protected readonly IEventAggregator EventAggregator;
        private bool _autoSignal;
        private bool _priority;
        private LeftRightSearchActions _currentLRSearchAction;
        private bool _isMuted;
        private AudioDeviceAvailable _audioDeviceSelected;

        public IPaginationFloatManager PaginationFloatManager { get; }
        public IUserPreferenceCacheService UserPreferenceCacheService { get; }

        /// <summary>
        /// Sets only AudioDeviceManager. Every other service and all user collections stay null, so
        /// on an instance built this way only members that depend on AudioDeviceManager alone, such
        /// as AudioDevicesAvailable, can run.
        /// </summary>
        protected ButtonViewModel(IAudioDeviceManager audioDeviceManager)
        {
            AudioDeviceManager = audioDeviceManager;
        }

        /// <summary>
        /// Creates the user collections up front so LoadButtonUsers and ShowSubscribersFromSOUpdate
        /// can clear them without null checks. The right-click command and the context-menu command
        /// share OnMouseRight and differ only in the callWell flag.
        /// </summary>
        protected ButtonViewModel(ILogService logService,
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
            IUIClickModeService uiClickModeService)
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
            // The expiration manager keeps a reference to this view model through this handler;
            // subclasses override OnWaveFileExpired to react.
            waveFileExpirationManager.WaveFileExpired += OnWaveFileExpired;
            Participants = new ObservableCollection<Session>();
            ButtonUsers = new ObservableCollection<ButtonUser>();
            LocalGroupButtonUsers = new ObservableCollection<ButtonUser>();
            FarEndGroupButtonUsers = new ObservableCollection<ButtonUser>();
            GatewayService = gatewayService;
            AudioDeviceManager = audioDeviceManager;
            MouseRightCommand = new DelegateCommand(() => OnMouseRight(false));
            ButtonStore = buttonStore;
            InvitationService = invitationService;
            AutoSignalCommand = new DelegateCommand(() => ToggleAutoSignal());
            DispatcherProvider = dispatcherProvider;
            ProtobufService = protobufService;
            NotificationService = notificationService;
            CloudHubService = cloudHubService;
            TaskFactory = taskFactory;
            EventAggregator = eventAggregator;
            PaginationFloatManager = paginationFloatManager;
            ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);
            OpenContextMenuCommand = new DelegateCommand(() => OnMouseRight(true));
            ToggleFloatCommand = new DelegateCommand(() => ToggleFloat());
            ToggleMuteCommand = new DelegateCommand(ToggleMuteChannel);
        }

        public AudioDeviceAvailable AudioDeviceSelected
        {
            get => _audioDeviceSelected;
            set => SetProperty(ref _audioDeviceSelected, value);
        }

        /// <summary>
        /// This is an iterator, so EnableExtraDevice is read again on every enumeration. Custom
        /// appears only while that flag is true.
        /// </summary>
        public IEnumerable<AudioDeviceAvailable> AudioDevicesAvailable
        {
            get
            {
                yield return AudioDeviceAvailable.Default;
                yield return AudioDeviceAvailable.Headset;
                yield return AudioDeviceAvailable.Speaker;

                if (AudioDeviceManager.EnableExtraDevice)
                    yield return AudioDeviceAvailable.Custom;
            }
        }


        public IButtonStore ButtonStore { get; }

        public ICommand ToggleMuteCommand { get; }

        /// <summary>
        /// Flips AutoSignal locally first; the setter also copies it into Button. The PUT carries
        /// only Id and AutoSignal. On a non-success status the second flip restores both the
        /// property and Button.AutoSignal, and LogSettingsResult has already logged the failure and
        /// shown the error notification.
        /// </summary>
        private async Task ToggleAutoSignal()
        {
            AutoSignal = !AutoSignal;
            var button = new userButtonArr { Id = Button.Id, AutoSignal = AutoSignal };

            var qsArgs = new Dictionary<string, string>
            {
                { "action", "user" },
                { "cmd", "V3Button" }
            };
            var response = await ProtobufService.PutAsync<userButtonArrList>(qsArgs, button);
            LogSettingsResult(response);
            if (!response.IsSuccessStatusCode)
            {
                AutoSignal = !AutoSignal;
            }
        }

        public ICommand ToggleFloatCommand { get; }

        public override bool CanSearchResultToggle => true;

        /// <summary>
        /// Same optimistic pattern as ToggleAutoSignal. The AllowFloat setter logs a KPI and runs
        /// UpdateActivitiesOnFloat, so a failed PUT runs both of them a second time when it
        /// reverts.
        /// </summary>
        public async Task ToggleFloat()
        {
            AllowFloat = !AllowFloat;
            var button = new userButtonArr { Id = Button.Id, AllowFloat = AllowFloat };

            var qsArgs = new Dictionary<string, string>
            {
                { "action", "user" },
                { "cmd", "V3Button" }
            };
            var response = await ProtobufService.PutAsync<userButtonArrList>(qsArgs, button);
            LogSettingsResult(response);
            if (!response.IsSuccessStatusCode)
            {
                AllowFloat = !AllowFloat;
            }
        }

        public ICommand ShowAdvancedSettingsCommand { get; set; }
        public ICommand OpenContextMenuCommand { get; }

        public IInvitationService InvitationService { get; set; }
        public IProtobufService ProtobufService { get; }
        public INotificationService NotificationService { get; }
        public ICloudHubService CloudHubService { get; }


        public bool IsGlobalMuteActivated
        {
            get => _isGlobalMuteActivated;
            set => SetProperty(ref _isGlobalMuteActivated, value);
        }

        /// <summary>
        /// Acts only when the value really changes and still differs from Button.Priority. It then
        /// logs a KPI, writes Button and pushes a cloud hub update with false. During
        /// InitializeUserInterface the value comes from Button itself, so no push is made.
        /// </summary>
        public bool Priority
        {
            get => _priority;
            set
            {
                if (SetProperty(ref _priority, value) && Button.Priority != value)
                {
                    _logService.Kpi($"Priority toggled {(value ? MIC_ON : "off")}");
                    Button.Priority = value;
                    CloudHubService.UpdateButton(this, false);
                }
            }
        }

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

        public bool IsWarningToneActivated
        {
            get => _isWarningToneActivated;
            set => SetProperty(ref _isWarningToneActivated, value);
        }

        public DateTime CallDurationStartTime
        {
            get => _callDurationStartTime;
            set => SetProperty(ref _callDurationStartTime, value);
        }

        public ICommand MouseRightCommand { get; }

        public UserInfo UserInfo { get; set; }

        public ButtonArr Button
        {
            get => _button;
            set => SetProperty(ref _button, value);
        }

        public IGatewayService GatewayService { get; }
        public IAudioDeviceManager AudioDeviceManager { get; }

        /// <summary>
        /// Registration with the cloud hub happens only on an actual change and only for RingDown
        /// or Intercom call types. The new value is passed through, so one call handles both
        /// registering and unregistering.
        /// </summary>
        public bool IsGatewayButton
        {
            get => _isGatewayButton;
            set
            {
                if (SetProperty(ref _isGatewayButton, value))
                {
                    if (CallType == CallType.RingDown || CallType == CallType.Intercom)
                    {
                        CloudHubService.RegisterGatewayButton(this, value);
                    }
                }
            }
        }

        /// <summary>
        /// Has no effect unless this is a gateway button; the signal goes to the gateway under the
        /// button's C9RefNum.
        /// </summary>
        public void SetSignal(bool signal)
        {
            if (this.IsGatewayButton)
            {
                GatewayService.PushToSignal(C9RefNum, signal);
            }
        }

        public bool Signal
        {
            get => _signal;
            set => SetProperty(ref _signal, value);
        }

        public ObservableCollection<Session> Participants { get; set; }

        /// <summary>
        /// Each real change of the content string is pushed to the cloud hub with true, including
        /// the clear done in SetOffline.
        /// </summary>
        public override string ButtonContentString
        {
            get => _buttonContentString;
            set
            {
                if (SetProperty(ref _buttonContentString, value))
                    CloudHubService.UpdateButton(this, true);
            }
        }

        /// <summary>
        /// Releasing push-to-talk always clears ForceLatched, even when PushToTalk was already
        /// false.
        /// </summary>
        public bool PushToTalk
        {
            get => _pushToTalk;
            set
            {
                SetProperty(ref _pushToTalk, value);

                if (!value)
                    ForceLatched = false;
            }
        }

        /// <summary>
        /// Clamps to 0..30, so 42 becomes 30 and -5 becomes 0. The old value is captured before
        /// SetProperty because SetProperty overwrites _volume. Only a real change records
        /// _previousVolume, calls VolumeChanged, writes the settings cache (once the gateway is
        /// initialized) and sets the channel volume on the gateway.
        /// </summary>
        public virtual int Volume
        {
            get => _volume;
            set
            {
                int volume = Math.Max(0, Math.Min(30, value));
                var previous = _volume;
                if (SetProperty(ref _volume, volume))
                {
                    _previousVolume = previous;
                    VolumeChanged(_previousVolume, _volume);
                    if (GatewayInitialized)
                    {
                        SetVolumeOnSettings();
                    }
                    GatewayService.SetChannelVolume(Button.C9RefNum, Volume);
                }
            }
        }

        /// <summary>
        /// GetVolume and SetVolume are virtual so subclasses can change how ToggleSilence reads and
        /// writes volume.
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
        /// A real change of the mute state is pushed to the cloud hub.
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
        /// Recomputed from Button.RecordingOption and user preferences on every read.
        /// </summary>
        public ButtonRecordingOption ButtonRecordingOption => _button.RecordingOption.ToButtonRecordingOption(UserPreferenceCacheService);
        /// <summary>
        /// Both On and RecordingToggleAllowed count as recorded from the start; this drives the
        /// channel subscription and the rOpt flag.
        /// </summary>
        public bool InitiallyRecorded => ButtonRecordingOption == ButtonRecordingOption.On || ButtonRecordingOption == ButtonRecordingOption.RecordingToggleAllowed;

        /// <summary>
        /// Asks the gateway for the opposite of the current mute state. IsMuted itself is not
        /// changed here.
        /// </summary>
        protected virtual void ToggleMuteChannel()
        {
            this.GatewayService.MuteChannel(this.C9RefNum, !this.IsMuted);
        }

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
        /// Both default to false, so StateChangeAffectsRecording returns false unless a subclass
        /// overrides them.
        /// </summary>
        public virtual bool IsBusy { get => false; }
        public virtual bool WasBusy { get => false; }

        public LeftRightSearchActions CurrentLRSearchAction
        {
            get => _currentLRSearchAction;
            set => SetProperty(ref _currentLRSearchAction, value);
        }

        public abstract void ShowAdvancedSettings();

        public abstract void ApplySettings(Settings settings);

        protected abstract void VolumeChanged(int oldVolume, int newVolume);

        protected abstract ButtonUser GetButtonUser(Session session, BtnInfo info);

        [ExcludeFromCodeCoverage]
        public virtual void Dispose() { }

        /// <summary>
        /// Fetches button information asynchronously. The rebuild continues only for a completed
        /// task with a success status and at least one entry, and it is marshalled to the
        /// dispatcher because the collections are bound to the UI.
        /// </summary>
        public virtual void LoadButtonUsers()
        {
            InvitationService.GetButtonInformationAsync(C9RefNum)
                .ContinueWith(task =>
                {
                    if (task.IsCompleted && task.Result.IsSuccessStatusCode && task.Result.Data.Any())
                    {
                        DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ButtonUsers.Clear();
                            LocalGroupButtonUsers.Clear();
                            FarEndGroupButtonUsers.Clear();
                            var collection = new Dictionary<ButtonUser, bool>();
                            var list = task.Result.Data.ToList();
                            foreach (var participant in Participants)
                            {
                                ButtonUser add = null;
                                // Participants with CType 6 get a user without BtnInfo. The others
                                // need a fetched entry whose Username equals their Unamef; a
                                // participant with no match is skipped.
                                if (participant.CType == 6)
                                {
                                    add = GetButtonUser(participant, null);
                                }
                                else if (list.FirstOrDefault(x => x.Username == participant.Unamef) is { } info)
                                {
                                    add = GetButtonUser(participant, info);
                                }

                                // Only participants with an integer Gid are kept. A Gid of "12"
                                // with Button.GroupId 12 marks a local user, "7" marks a far-end
                                // user, and a non-numeric Gid drops the participant. Keys that
                                // compare equal overwrite each other in the dictionary.
                                if (add != null && int.TryParse(participant.Gid, out var gid))
                                {
                                    collection[add] = gid == Button.GroupId;
                                }
                            }

                            // Sorted by Name, every kept user goes into ButtonUsers and into
                            // exactly one of the local or far-end lists.
                            foreach (var item in collection.OrderBy(x => x.Key.Name))
                            {
                                ButtonUsers.Add(item.Key);
                                if (item.Value)
                                {
                                    LocalGroupButtonUsers.Add(item.Key);
                                }
                                else
                                {
                                    FarEndGroupButtonUsers.Add(item.Key);
                                }
                            }
                        }));
                    }
                });
        }

        /// <summary>
        /// The KPI label is chosen in order: favorites first, then call well, then a plain button.
        /// Button users are reloaded in every case.
        /// </summary>
        protected virtual void OnMouseRight(bool callWell = false)
        {
            if (PaginationFloatManager.IsOnFavorites(this))
            {
                _logService.Kpi("Right Click Favorite used");
            }
            else if (callWell)
            {
                _logService.Kpi("Right Click Call Well used");
            }
            else
            {
                _logService.Kpi("Right Click Button used");
            }

            LoadButtonUsers();
        }

        /// <summary>
        /// Rebuilds only ButtonUsers from Participants, sorted by Uname, using the Uname as
        /// FirstName. The local and far-end lists are left untouched.
        /// </summary>
        private void ShowSubscribersFromSOUpdate()
        {
            ButtonUsers.Clear();
            foreach (var session in this.Participants.OrderBy(p => p.Uname))
            {
                this.ButtonUsers.Add(GetButtonUser(session, new BtnInfo { FirstName = session.Uname }));
            }
        }

        /// <summary>
        /// Leaves out sessions whose Fname is "Gateway" in any letter case and the current user's
        /// own session, then returns the remaining Unames.
        /// </summary>
        protected IList<string> GetCurrentSubscribers(SocketObject socketObject)
        {
            return socketObject.Sessions.Where(x => !x.Fname.Equals("Gateway", StringComparison.InvariantCultureIgnoreCase))
                                .Where(x => !x.Id.Equals(this.UserInfo.SessionId, StringComparison.InvariantCultureIgnoreCase))
                                .Select(x => x.Uname).ToList();


        }

        /// <summary>
        /// Volume 10 muted to 0 stores 10 in _previousVolume, so toggling again restores 10. If the
        /// level before muting was 2, which is below 4, the toggle restores _defaultVolume, 15,
        /// instead.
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
        /// On failure, logs the status and message and publishes a user-facing error notification.
        /// On success it does nothing.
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
        /// Button is set before the properties below because their setters compare against it. The
        /// values are read from Button, so those setters find nothing to write back and push no
        /// Priority update.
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
        /// If the stored preference is Custom while extra devices are disabled, it falls back to
        /// Default and persists that choice. The reset runs without being awaited.
        /// </summary>
        private void SelectAudioDeviceFromButton()
        {
            var buttonPreferenceDevice = Button.AudioDevicePreferred.ToAudioDeviceAvailable();
            var isExtraDevice = AudioDeviceAvailable.Custom == buttonPreferenceDevice;

            if (isExtraDevice && !AudioDeviceManager.EnableExtraDevice)
            {
                ResetAudioDeviceSelected();
            }
            else
            {
                AudioDeviceSelected = buttonPreferenceDevice;
            }
        }

        /// <summary>
        /// Sets Default locally and sends only Id and the preferred device. A failed PUT is logged
        /// and notified but not reverted.
        /// </summary>
        public async Task ResetAudioDeviceSelected()
        {
            AudioDeviceSelected = AudioDeviceAvailable.Default;
            var button = new userButtonArr
            {
                Id = Button.Id,
                AudioDevicePreferred = AudioDeviceSelected.ToAudioDevicePreferred(),
            };

            var qsArgs = new Dictionary<string, string>
            {
                { "action", "user" },
                { "cmd", "V3Button" }
            };
            var response = await ProtobufService.PutAsync<userButtonArrList>(qsArgs, button);
            LogSettingsResult(response);
        }

        /// <summary>
        /// Publishes this button's C9RefNum and current label on the ButtonLabelChanged event.
        /// </summary>
        public void ButtonLabelChanged()
        {
            this.EventAggregator.GetEvent<Events.ButtonLabelChanged>().Publish(new ButtonLabelChangeInfo(this.C9RefNum, this.ButtonLabel));
        }

        /// <summary>
        /// GatewayInitialized is still false while the stored volume is applied, so the loaded
        /// value is not written back to the settings cache. The setter still sends it to the
        /// gateway if it differs from the current value. With initGateway false the channel
        /// subscription is skipped, but the button is still marked initialized.
        /// </summary>
        public virtual void InitializeGateway(bool globalMute, bool privacy, bool enableAudiohistory, bool initGateway = true)
        {
            Volume = GetVolumeFromSettings();

            if (initGateway)
            {
                GatewayService.SubscribeToChannel(Button, Volume, globalMute, privacy, enableAudiohistory, InitiallyRecorded, false);
            }

            GatewayInitialized = true;
        }

        /// <summary>
        /// Starts at 20 and uses a cached entry whose Name equals this C9RefNum when one exists.
        /// The null-conditional operators fall back to 20 when the cache or its list is missing.
        /// </summary>
        protected virtual int GetVolumeFromSettings()
        {
            var volume = 20; // starting volume
            // A cached volume is returned as stored; the Volume setter clamps it to 0..30 when it
            // is applied.
            var buttonVolume = ApplicationSettingsCacheService?.ButtonVolumes?.FirstOrDefault(x => x.Name.Equals(Button.C9RefNum));
            if (buttonVolume != null)
                volume = buttonVolume.Volume;
            return volume;
        }

        [ExcludeFromCodeCoverage]
        public virtual void UnsubscribeFromChannel()
        {
            GatewayService.UnsubscribeFromChannel(Button);
        }

        [ExcludeFromCodeCoverage]
        public virtual void SoUpdated(SocketObject socketObject)
        { }

        public abstract ITraderButtonStateCache GenerateStateCache();

        protected abstract void SetDeviceFromSo(Session session);

        public abstract IConnectionState GetCurrentState();
        public abstract IConnectionState GetPreviousState();

        public abstract bool IsOffline { get; }

        public abstract IConnectionState ConnectionState { get; }
        public virtual void AudioConnected()
        { }

        /// <summary>
        /// Matches the session by user name, ignoring case, and by exact session Id. With no match
        /// nothing changes and SetDeviceFromSo is not called.
        /// </summary>
        public void UpdatedPushToTalk(SocketObject socketObject)
        {
            var sessionForPtt = socketObject.Sessions.FirstOrDefault(x => x.Unamef.Equals(this.UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase)
                                                                          && x.Id.Equals(this.UserInfo.SessionId));

            if (sessionForPtt != null)
            {
                // PushToTalk is true only when Mic is exactly "on". The handset counts as on only
                // when Hdst is exactly "hnon".
                PushToTalk = sessionForPtt.Mic.Equals(MIC_ON);
                IsHandsetOn = !string.IsNullOrEmpty(sessionForPtt?.Hdst) && sessionForPtt.Hdst.Equals("hnon");
            }
            else
            {
                return;
            }

            SetDeviceFromSo(sessionForPtt);
        }

        #region Volume Control

        /// <summary>
        /// Fallback used by ToggleSilence. _previousVolume is refreshed by the Volume setter on
        /// every change.
        /// </summary>
        protected int _defaultVolume = 15;
        protected int _previousVolume;

        #endregion Volume Control

        public abstract bool GetPrivacy();

        /// <summary>
        /// Set by InitializeGateway. Until then the Volume setter does not touch the settings
        /// cache.
        /// </summary>
        protected bool GatewayInitialized;

        /// <summary>
        /// Returns when auto signal is off or a signal is already active. The previous token source
        /// is cancelled and replaced so a pending stop from an earlier signal cannot end this one.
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

            // The ring-back starts first, the calling thread then blocks for one second, and only
            // then is the signal raised. The stop is scheduled four seconds after that.
            soundPlayer.PlayRingBack(AudioDeviceType, new SignalRingBackTone(RingBackTone, RingCadence.SingleRing, 100, C9RefNum, AudioDeviceType));
            TaskFactory.Delay(TimeSpan.FromMilliseconds(1000)).Wait();

            SetSignal(true);
            _logService.Debug("Auto Signal On for button " + ButtonLabel);
            TaskFactory.DelayAndContinue(TimeSpan.FromMilliseconds(4000), _signalCancellationTokenSource.Token, _ =>
            {
                this.StopSignal(soundPlayer);
                _logService.Debug("Auto Signal Off for button " + ButtonLabel);
            });
        }

        /// <summary>
        /// Same flow as InvokeAutoSignal but gated on PushToTalk and with no one-second wait before
        /// the signal is raised.
        /// </summary>
        protected void InvokeSignal(ISoundPlayer soundPlayer)
        {

            if (!PushToTalk || Signal)
            {
                return;
            }

            this._signalCancellationTokenSource?.Cancel();
            this._signalCancellationTokenSource?.Dispose();
            this._signalCancellationTokenSource = new CancellationTokenSource();

            soundPlayer.PlayRingBack(this.AudioDeviceType,
                new SignalRingBackTone(RingBackTone, RingCadence.SingleRing, 100, this.C9RefNum, AudioDeviceType));
            SetSignal(true);
            _logService.Debug("Signal On for button " + ButtonLabel);
            TaskFactory.DelayAndContinue(TimeSpan.FromMilliseconds(4000), _signalCancellationTokenSource.Token, t =>
            {
                this.StopSignal(soundPlayer);
                _logService.Debug("Signal Off for button " + ButtonLabel);
            });
        }


        /// <summary>
        /// Cancels any scheduled stop and lowers the signal. The notification sound is stopped only
        /// when forceStopSound is true; otherwise the ring-back is left to finish on its own.
        /// </summary>
        protected void StopSignal(ISoundPlayer soundPlayer, bool forceStopSound = false)
        {
            this._signalCancellationTokenSource?.Cancel();
            SetSignal(false);

            if (forceStopSound)
            {
                soundPlayer.StopNotification(this.C9RefNum);
            }
        }

        /// <summary>
        /// Returns "" for a null session or Uname. A Uname starting with "c9conf_" on CType 4 or 5
        /// gives "Shared Line", and any other Uname is returned as is.
        /// </summary>
        protected virtual string GetName(Session x) => x?.Uname != null ? x.Uname.StartsWith("c9conf_") && (x.CType == 4 || x.CType == 5) ? "Shared Line" : x.Uname : "";

        /// <summary>
        /// Finds or creates this button's entry by C9RefNum. Unlike GetVolumeFromSettings,
        /// ButtonVolumes is dereferenced directly here, so the list must exist.
        /// </summary>
        protected void SetVolumeOnSettings()
        {
            var buttonVolume = this.ApplicationSettingsCacheService.ButtonVolumes.FirstOrDefault(x => x.Name.Equals(this.Button.C9RefNum));

            if (buttonVolume == null)
            {
                buttonVolume = new ButtonVolume { Name = Button.C9RefNum, Volume = Volume };
                ApplicationSettingsCacheService.ButtonVolumes.Add(buttonVolume);
            }
            buttonVolume.Volume = Volume;
        }

        /// <summary>
        /// Builds a comma-separated key=value record: call id, session id, VC id and instance, rOpt
        /// as 1 or 0, assembly version and the local UTC offset as a TimeSpan.
        /// </summary>
        public string GenerateCallRecordString(string callRecordId)
        {
            var recordingFlag = InitiallyRecorded ? ON : OFF;

            string recordString = $"ucID={callRecordId},usID=" +
                                  $"{this.UserInfo.SessionId}" +
                                  $",vcID={Button.VcId}" +
                                  $",vcInst={Button.VcInstId}" +
                                  $",rOpt={recordingFlag}" +
                                  $",ver={this._assemblyService.GetAssemblyVersion()}" +
                                  $",utcOffset={TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now)}";

            // For VcType "sVC" or "iCM" the string built above is discarded: a warning is logged
            // and an empty string is returned.
            switch (this.Button.VcType)
            {
                case "sVC":
                    //Ringdown is being handled by RingdownActivityRecordService
                    _logService.Warn("GenerateCallRecordString should be handled by the RingdownActivityRecordService");
                    return string.Empty;
                case "iCM":
                    //Intercom is being handled by IntercomActivityRecordService
                    _logService.Warn("GenerateCallRecordString should be handled by the IntercomActivityRecordService");
                    return string.Empty;
            }

            return recordString;
        }

        /// <summary>
        /// Hook raised by the wave-file expiration manager; the base does nothing.
        /// </summary>
        public virtual void OnWaveFileExpired(object sender, WaveFileExpiredArgs args)
        {
        }

        public override string ToString()
        {
            return $"Label: {ButtonLabel}, C9Ref: {C9RefNum}, Ptt: {PushToTalk}";
        }

        /// <summary>
        /// Only mirrors a real change into Button.AutoSignal. Persisting it is left to
        /// ToggleAutoSignal.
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
        /// A real change that differs from Button logs a KPI, updates Button and calls
        /// UpdateActivitiesOnFloat. Copying the value in InitializeUserInterface triggers none of
        /// these.
        /// </summary>
        public override bool AllowFloat
        {
            get => _float;
            set
            {
                if (SetProperty(ref _float, value) && Button.AllowFloat != value)
                {
                    _logService.Kpi($"Float Toggle {(value ? "On" : "Off")} used");
                    Button.AllowFloat = value;
                    UpdateActivitiesOnFloat();
                }
            }
        }

        /// <summary>
        /// Mirrors a real change into Button.AllowPopupNotification. Nothing is sent to the server
        /// from here.
        /// </summary>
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

        /// <summary>
        /// True only when the busy state changed between the previous and current state.
        /// </summary>
        public virtual bool StateChangeAffectsRecording()
        {
            return WasBusy != IsBusy;
        }

        public bool CanAddIntoActivity { get; protected set; }

        public abstract void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null);

        /// <summary>
        /// Unsubscribes first, then clears the content string, which pushes a cloud hub update if
        /// the string was not already empty.
        /// </summary>
        public virtual void SetOffline()
        {
            this.UnsubscribeFromChannel();
            this.ButtonContentString = string.Empty;
        }

        public abstract bool GetIsReadyForCallWell();

        public abstract void UpdateActivitiesOnFloat();

        private bool _allowPopupNotification;
        /// <summary>
        /// Shared by InvokeSignal, InvokeAutoSignal and StopSignal, so only the most recent
        /// signal's scheduled stop stays live.
        /// </summary>
        private CancellationTokenSource _signalCancellationTokenSource;
    }
}
