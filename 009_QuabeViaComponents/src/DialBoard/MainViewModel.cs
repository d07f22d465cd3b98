/*
 * Acts as the top-level view model of the dial board window. It wires gateway, audio-level,
 * button-board, USB and Prism event-aggregator events to the buttons held in ButtonStore and to
 * the side views (button pad, community, settings, history). Socket-object updates from the
 * gateway are routed by call type either to a parser or to the matching button. After that,
 * positional audio, taskbar and signal state and the wave-file expiry timers are refreshed. Master
 * volume is kept in one property that fans out to the cloud hub, the button board, the audio
 * engine and the saved settings. Login completion triggers Initialize on the dispatcher, and
 * OnLogOff tears the buttons down through the concurrent action queue before its completion source
 * is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using C9ButtonBoard.Contracts;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DalbeDex.Common;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.ExtensionMethods;
using DalbeDex.Common.Models;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.ButtonBoardConfiguration;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.DialBoard;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.NPS;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.Events;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.Community;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.SoParsing;
using QuabeVia.Components.GlobalSearch;
using QuabeVia.Components.Pbx;
using QuabeVia.Components.Settings;
using QuabeVia.Components.Settings.ButtonBoard;
using QuabeVia.Components.Settings.CloudHub;
using QuabeVia.Events;
using C9UsbLibrary.Universal;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using CallHistoryViewModel = QuabeVia.Components.CallHistory.CallHistoryViewModel;
using ICallHistoryViewModel = QuabeVia.Components.CallHistory.ICallHistoryViewModel;
using IApplicationSizeService = DrameNix.Common.IApplicationSizeService;
using IPrivacyService = DrameNix.Common.IPrivacyService;
using TaskExtension = DrameNix.Common.Concurrency.TaskExtension;
using QuabeVia.Components.CloudSFU;
using DrameNix.Common.Components.Diagnostics;
using QuabeVia.Components.FeatureAnnouncement;
using QuabeVia.Components.Transcription;
using QuabeVia.Components.VoiceRecording;
using QuabeVia.Components.SettingsMessageDialog;
using QuabeVia.Components.SettingsMessageDialog.DialogViews;
using Prism.Services.Dialogs;
using QuabeVia.Components.RequestInvitation;
using DrameNix.Common.Components;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard
{
    /// <summary>
    /// Besides being the bound view model, this class implements the cloud hub's
    /// IMasterVolumeController and registers itself with the cloud hub service as the last step of
    /// the constructor.
    /// </summary>
    public class MainViewModel : BindableBase, IMainViewModel, IDisposable, DrameNix.Common.DialPadState.CloudHub.IMasterVolumeController
    {
        private readonly ILogService _logService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IAudioControl _audioControl;
        private DrameNix.Common.Components.CallHistory.ICallHistoryService _callHistoryService;
        private readonly INpsService _npsService;
        private readonly DrameNix.Common.CallWell.ITraderDialPadService _traderDialPadService;
        private readonly ICdtManager _cdtManager;
        private readonly ISoParsingServiceLocator _soParsingServiceLocator;
        private readonly IWaveFileExpirationManager _waveFileExpirationManager;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IButtonFactory _buttonFactory;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IGatewayService _gatewayService;
        private readonly ITaskFactory _taskFactory;
        private readonly ISoundPlayer _soundPlayer;
        private readonly IRxTxActivityIndicatorService _rxTxActivityIndicatorService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;
        private readonly ISfuService _sfuService;
        private readonly IFunctionService _functionService;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly IUIClickModeService _uiClickModeService;
        /// <summary>
        /// Stays null until RegisterLoginManager is called; while it is null, ShutDown performs no
        /// logout.
        /// </summary>
        private ILoginManager _loginManager;
        private readonly IWarningToneService _warningToneService;
        /// <summary>
        /// Obtained from the factory and started in the constructor. OnLogOff routes its button
        /// teardown through this queue only while IsStarted is true.
        /// </summary>
        private readonly IConcurrentActionPriorityQueue _concurrentActionPriorityQueue;
        private readonly IPrivacyService _privacyService;
        private bool _enterpriseVisibility;
        private int _handsetMicLevel;
        private int _handsetMicLevelR;
        /// <summary>
        /// Set by OnLoginCompleted and cleared at the end of the queued logoff teardown.
        /// OnUsbChanged ignores every device change while it is false.
        /// </summary>
        private bool _isLoginCompleted;
        private bool _isMasterMuted;
        private int _masterVolume;
        private int _noOfNewConnections;
        private int _noOfMissedCalls;
        private bool _signalVisibility;
        private int _speakerHandsetLevel;
        private int _speakerMicLevel;
        private bool _paginationOpen;
        private bool _dndMenuOpen;
        private bool _isMasterVolumeOpen;
        private ISelectableViewModel _selectedViewModel;
        private bool _dynamicIntercomEnabled;
        private ICloudHubService _cloudHubService;
        private readonly IRemoteControllerManager _remoteControllerManager;
        /// <summary>
        /// Written by IsMasterVolumeOpen when the popup changes to closed.
        /// ToggleMasterVolumeCommand will not reopen the popup within 300 ms of this time.
        /// </summary>
        private DateTime _masterVolumeLastOpenTime;
        /// <summary>
        /// Written by IsDndMenuOpen when the menu changes to closed; ToggleDndCommand uses it for
        /// the same 300 ms guard.
        /// </summary>
        private DateTime _dndMenuLastOpenTime;
        private bool _nonInstantVoice;
        private readonly IVdiModeService _vdiModeService;
        private readonly IFeatureAnnouncementService _featureAnnouncementService;
        private readonly Prism.Services.Dialogs.IDialogService _dialogServicePrism;
        private DrameNix.Common.Services.IDialogService _dialogService;

        public ILoginDataManager LoginDataManager { get; }

        /// <summary>
        /// Stores the services, subscribes to gateway, activity-indicator, function and aggregator
        /// events, builds the commands and finally registers with the cloud hub. Steps that use a
        /// stored member (CloseViewCommand, ButtonStore, AudioDeviceManager, _cloudHubService) come
        /// after that member is assigned, so reordering them can hit a null.
        /// </summary>
        public MainViewModel(
            ILogService logService,
            IGatewayService gatewayService,
            ITaskFactory taskFactory,
            IAudioControl audioControl,
            IEventAggregator eventAggregator,
            IButtonFactory buttonFactory,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ISoundPlayer soundPlayer,
            IButtonBoardService buttonBoardService,
            IRxTxActivityIndicatorService rxTxActivityIndicatorService,
            IUserInfoCacheService userInfoCacheService,
            IBroadcastService broadcastService,
            IDispatcherProvider dispatcherProvider,
            IAudioDeviceManager audioDeviceManager,
            IWarningToneService warningToneService,
            IButtonStore buttonStore,
            ITranscriptionService transcriptionService,
            IConcurrentActionQueueFactory concurrentActionQueueFactory,
            IIntercomService intercomService,
            IDeviceExclusivityService deviceExclusivityService,
            IPrivacyService privacyService,
            IDynamicIntercomUserService dynamicIntercomUserService,
            ISoftLoginService softLoginService,
            IButtonPadViewModel buttonPadViewModel,
            ISettingsViewModel settingsViewModel,
            ICommunityViewModel communityViewModel,
            ICallHistoryViewModel historyViewModel,
            DrameNix.Common.Components.CallHistory.ICallHistoryService callHistoryService,
            IApplicationSizeService applicationSizeService,
            IPaginationService paginationService,
            IPbxManager pbxManager,
            INotificationViewModel notificationViewModel,
            INpsService npsService,
            INpsViewModel npsViewModel,
            DrameNix.Common.CallWell.ITraderDialPadService traderDialPadService,
            ICdtManager cdtManager,
            ISoParsingServiceLocator soParsingServiceLocator,
            IWaveFileExpirationManager waveFileExpirationManager,
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
            ICloudHubService cloudHubService,
            IPaginationLayoutEditService paginationLayoutEditService,
            IOutlookService outlookService,
            IDndService dndService,
            IRecordingStatusService recordingStatusService,
            IRemoteControllerManager remoteControllerManager,
            IInvitationService invitationService,
            ISfuService sfuService,
            ILoginDataManager loginDataManager,
            IDynamicIntercomService dynamicIntercomService,
            IFunctionService functionService,
            IFunctionKeyService functionKeyService,
            IUIClickModeService uiClickModeService,
            IVdiModeService vdiModeService,
            IFeatureAnnouncementService featureAnnouncementService,
            Prism.Services.Dialogs.IDialogService dialogServicePrism,
            DrameNix.Common.Services.IDialogService dialogService)
        {

            _logService = logService;
            _buttonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
            _cloudHubService = cloudHubService;
            _remoteControllerManager = remoteControllerManager;
            DynamicIntercomService = dynamicIntercomService;
            InvitationService = invitationService;
            DndService = dndService;
            RecordingStatusService = recordingStatusService;
            NotificationViewModel = notificationViewModel;
            NpsViewModel = npsViewModel;
            _callHistoryService = callHistoryService;
            _npsService = npsService;
            _traderDialPadService = traderDialPadService;
            _cdtManager = cdtManager;
            _soParsingServiceLocator = soParsingServiceLocator;
            _waveFileExpirationManager = waveFileExpirationManager;
            // Unseen-call refreshes from the history service update the missed-call badge through
            // OnRefreshMissedCalls.
            _callHistoryService.RefreshUnseenCallHistoryEvent += OnRefreshMissedCalls;
            _gatewayService = gatewayService;
            _taskFactory = taskFactory;
            // Gateway socket-object updates are the main input of this class. OnSoUpdated routes
            // each one by call type, and FakeSoUpdated replays an edited copy of a button's last
            // update through the same path.
            _gatewayService.SoUpdated += OnSoUpdated;
            _gatewayService.FakeSoUpdated += GatewayServiceOnFakeSoUpdated;
            _gatewayService.AudioConnected += GatewayServiceOnAudioConnected;
            _gatewayService.AudioDeviceFailed += OnAudioDeviceFailed;
            _gatewayService.AudioDeviceRecovered += OnAudioDeviceRecovered;
            _gatewayService.AudioDeviceChanged += OnAudioDeviceChanged;
            _gatewayService.RecordingOnDemandUpdated += OnRecordingOnDemandUpdated;
            _audioControl = audioControl;
            EventAggregator = eventAggregator;
            _buttonFactory = buttonFactory;
            _userPreferenceCacheService = userPreferenceCacheService;
            _soundPlayer = soundPlayer;
            _buttonBoardService = buttonBoardService;
            // The queue is started here so that OnLogOff can enqueue its teardown later. OnLogOff
            // still checks IsStarted before using it.
            _concurrentActionPriorityQueue = concurrentActionQueueFactory.GetOrCreate();
            _concurrentActionPriorityQueue.Start();
            _privacyService = privacyService;
            PaginationService = paginationService;
            PbxManager = pbxManager;
            CommunityViewModel = communityViewModel;
            SettingsViewModel = settingsViewModel;
            HistoryViewModel = historyViewModel;
            ApplicationSizeService = applicationSizeService;
            IntercomService = intercomService;
            SoftLoginService = softLoginService;
            ButtonPadViewModel = buttonPadViewModel;
            // The button pad is the first view shown. It is set through the property so that
            // bindings get a change notification.
            SelectedViewModel = buttonPadViewModel;
            OutlookService = outlookService;
            BroadcastService = broadcastService;
            _dispatcherProvider = dispatcherProvider;
            AudioDeviceManager = audioDeviceManager;
            _warningToneService = warningToneService;
            DeviceExclusivityService = deviceExclusivityService;
            DynamicIntercomUserService = dynamicIntercomUserService;
            ButtonStore = buttonStore;
            PaginationLayoutEditService = paginationLayoutEditService;
            LoginDataManager = loginDataManager;
            _functionService = functionService;
            _functionKeyService = functionKeyService;
            _uiClickModeService = uiClickModeService;
            _vdiModeService = vdiModeService;
            _featureAnnouncementService = featureAnnouncementService;
            _dialogServicePrism = dialogServicePrism;
            _dialogService = dialogService;

            _rxTxActivityIndicatorService = rxTxActivityIndicatorService;
            _userInfoCacheService = userInfoCacheService;
            // These level callbacks only copy the value into bindable properties.
            // SpeakerInputLevelChanged feeds SpeakerHandsetLevel, not SpeakerMicLevel.
            _rxTxActivityIndicatorService.HandsetMicLevelChanged += OnHandsetMicLevelChanged;
            _rxTxActivityIndicatorService.HandsetMicLevelChangedR += OnHandsetMicLevelChangedR;
            _rxTxActivityIndicatorService.SpeakerMicLevelChanged += OnSpeakerMicLevelChanged;
            _rxTxActivityIndicatorService.SpeakerInputLevelChanged += OnHandsetLevelChanged;
            // On any gateway exception, every button's notification sound and ringdown ringback
            // tone is stopped (see OnGatewayServiceException).
            _gatewayService.Exception += OnGatewayServiceException;

            // Function action binding
            _functionService.ToggleGlobalSearch += ToggleSearch;

            _applicationSettingsCacheService = applicationSettingsCacheService;
            _sfuService = sfuService;

            // -1 lies outside the accepted 0-100 range. Because of that, the first valid
            // MasterVolume assignment, normally from InitializeMasterVolume, always counts as a
            // change. It then pushes the value to the cloud hub, the button board, the hardware
            // and the saved settings, even when that value is 0.
            _masterVolume = -1;
            // LoginCompleted and ButtonBoardSignal are delivered on a background thread. That is
            // why OnLoginCompleted marshals Initialize and the announcement window through the
            // dispatcher. The button, push-to-talk, connection, release and USB events are
            // delivered on the UI thread.
            EventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLoginCompleted, ThreadOption.BackgroundThread);
            EventAggregator.GetEvent<ButtonCreated>().Subscribe(OnButtonCreated, ThreadOption.UIThread);
            EventAggregator.GetEvent<ButtonDeleted>().Subscribe(OnButtonDeleted, ThreadOption.UIThread);
            EventAggregator.GetEvent<ButtonMoved>().Subscribe(OnButtonMoved, ThreadOption.UIThread);
            EventAggregator.GetEvent<ButtonLabelChanged>().Subscribe(OnButtonLabelChanged, ThreadOption.UIThread);
            EventAggregator.GetEvent<PushToTalk>().Subscribe(OnPushToTalk, ThreadOption.UIThread);
            EventAggregator.GetEvent<NewConnectionEvent>().Subscribe(OnNewConnection, ThreadOption.UIThread);
            EventAggregator.GetEvent<ButtonBoardSignal>().Subscribe(OnButtonBoardSignal, ThreadOption.BackgroundThread);
            // The GlobalRelease payload is discarded, so releases raised through this event always
            // run OnGlobalRelease with fromBB false.
            EventAggregator.GetEvent<GlobalRelease>().Subscribe(_ => OnGlobalRelease(), ThreadOption.UIThread);
            EventAggregator.GetEvent<UsbDeviceChanged>().Subscribe(OnUsbChanged, ThreadOption.UIThread);

            MasterVolumeMuteCommand = new DelegateCommand(() => { MasterVolumeMute(); });
            GlobalDisconnectCommand = new DelegateCommand(() => { OnGlobalRelease(); });
            HomeCommand = new DelegateCommand(() => { ChangeSelectedViewModel(ButtonPadViewModel); });
            CommunityCommand = new DelegateCommand(() => { ToggleSelectedViewModel(CommunityViewModel); });
            SettingsCommand = new DelegateCommand(() => { ToggleSelectedViewModel(SettingsViewModel); });
            HistoryCommand = new DelegateCommand(() => { ToggleSelectedViewModel(HistoryViewModel); });
            CloseViewCommand = new DelegateCommand(() => { ChangeSelectedViewModel(ButtonPadViewModel); });
            ToggleSearchCommand = new DelegateCommand<object>((obj) => { ToggleSearch(obj); });
            // Closing the popup records _masterVolumeLastOpenTime. If the popup was closed less
            // than 300 ms ago, this command leaves it closed instead of reopening it. If it is
            // open, the command closes it. In every case the side view is then reset to the button
            // pad through CloseViewCommand.
            ToggleMasterVolumeCommand = new DelegateCommand(() =>
            {
                if (!IsMasterVolumeOpen && DateTime.Now - _masterVolumeLastOpenTime > TimeSpan.FromMilliseconds(300))
                {
                    IsMasterVolumeOpen = true;
                }
                else
                {
                    IsMasterVolumeOpen = false;
                }

                CloseViewCommand.Execute(null);
            });
            // Same open/close rule as the master volume popup, with the 300 ms guard measured from
            // the last DND menu close. It also always resets the side view to the button pad.
            ToggleDndCommand = new DelegateCommand(() =>
            {
                if (!IsDndMenuOpen && DateTime.Now - _dndMenuLastOpenTime > TimeSpan.FromMilliseconds(300))
                {
                    IsDndMenuOpen = true;
                }
                else
                {
                    IsDndMenuOpen = false;
                }

                CloseViewCommand.Execute(null);
            });
            // A page whose IsBlank is true cannot be executed. Executing a page makes it page one
            // and closes the pagination menu (see ChangePage).
            GoToPage = 
                new DelegateCommand<IPage>(ChangePage,
                                           page => !page.IsBlank);
            // The global and intercom DND toggles are awaited inside async lambdas. TogglePbxDnd
            // is bound directly as a synchronous action.
            ToggleDndEnabledCommand = new DelegateCommand(async () => { await DndService.ToggleGlobalDnd(); });
            TogglePbxDndCommand = new DelegateCommand(DndService.TogglePbxDnd);
            ToggleIntercomDndCommand = new DelegateCommand(async () => { await DndService.ToggleIntercomDnd(); });
            SetDynamicIntercomReceiveCallCommand = new DelegateCommand(async () => { await SetDynamicIntercomReceiveCallMode(); });
            ToggleSipDynamicIcmAutoAnswer = new DelegateCommand(async () => { await ToggleSipDyanamicIntercomAutoAnswer(); });
            HistoryToContactCommand = new DelegateCommand<ICallHistoryEntry>(OnHistoryToPbxContact);

            // Must run after CloseViewCommand is created. The history view's own close then
            // returns to the button pad through the same path as the close-view command.
            HistoryViewModel.CloseCommand = CloseViewCommand;

            // Sorts the default collection view of the buttons by ButtonNumber, ascending.
            // OnButtonMoved refreshes this view so that a moved button takes its new place.
            CollectionViewSource.GetDefaultView(ButtonStore.Buttons)?.SortDescriptions.Add(new SortDescription(nameof(IDialPadItem.ButtonNumber), ListSortDirection.Ascending));
            SpeakerMicLevel = 0;
            HandsetMicLevel = 0;
            HandsetMicLevelR = 0;
            // Changes to the preselected audio device are forwarded to the button board service.
            AudioDeviceManager
                .OnPreselectedDeviceChanged(x => _buttonBoardService.PreselectionChanged(x));

            // Releases computed by the button store are turned into gateway disconnects and
            // reconnects by ButtonStoreOnOnReleaseCall.
            ButtonStore.OnReleaseCall += ButtonStoreOnOnReleaseCall;

            TranscriptionService = transcriptionService;

            // Registered last, after every field that the MasterVolume setter and
            // SetHardwareMasterVolume read has been assigned.
            _cloudHubService.MasterVolumeController = this;
        }

        /// <summary>
        /// Handler for the function service's global-search action; it behaves exactly like an
        /// opening by function key.
        /// </summary>
        private void ToggleSearch()
        {
            ToggleSearch(GlobalSearchOpenSource.FunctionKey);
        }
        /// <summary>
        /// Opens the global search dialog. The KeyDown and FunctionKey sources first flip
        /// IsGlobalSearchOpen from false to true and log a KPI, which makes the final block run in
        /// the same call. SearchIcon only logs, so for it the dialog opens only if
        /// IsGlobalSearchOpen is already true. The final block closes the side view and dial pad,
        /// shows the dialog and resets the flag, so the flag stays true only during this call. A
        /// non-null obj that is not a GlobalSearchOpenSource throws on the cast.
        /// </summary>
        private void ToggleSearch(object obj)
        {
            //Open Menu on Keydown
            if (obj != null && IsGlobalSearchOpen == false && (GlobalSearchOpenSource)obj == GlobalSearchOpenSource.KeyDown)
            {
                _logService.Kpi("Global Search Opened via Keyboard Shortcut.");
                IsGlobalSearchOpen = !IsGlobalSearchOpen; 
            }

            if (obj != null && IsGlobalSearchOpen == false && (GlobalSearchOpenSource)obj == GlobalSearchOpenSource.FunctionKey)
            {
                _logService.Kpi("Global Search Opened via Function Key.");
                IsGlobalSearchOpen = !IsGlobalSearchOpen; 
            }

            if (obj != null && (GlobalSearchOpenSource)obj == GlobalSearchOpenSource.SearchIcon)
            {
                _logService.Kpi("Global Search Opened via Search Icon.");
            }

            //Close Menu on Keydown while open or new search clicked
            if (IsGlobalSearchOpen)
            {

                CloseViewCommand.Execute(null); // Close Settings / History Page etc
                ButtonStore.CloseDialPadCommand.Execute(null); // Close Dial Pad 
                _dialogService.ShowDialogView(typeof(IGlobalSearchView), typeof(IGlobalSearchViewModel));
                IsGlobalSearchOpen = false;
            }
        }

        private bool _isGlobalSearchOpen;
        /// <summary>
        /// Only a real change to true checks the main window state. Setting false, or setting an
        /// unchanged value, does nothing beyond the SetProperty notification.
        /// </summary>
        public bool IsGlobalSearchOpen
        {
            get => _isGlobalSearchOpen;
            set
            {
                if (SetProperty(ref _isGlobalSearchOpen, value) && value)
                {
                    // Because unminimizing a window with the UniversalPopup will cause the UniversalPopup to show as well
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                }
            }
        }
       
        public IRecordingStatusService RecordingStatusService { get; }

        public IDndService DndService { get; set; }

        /// <summary>
        /// Because ToggleSelectedViewModel is used, an already selected community view is switched
        /// back to the button pad. The add-contact command still runs afterwards with the entry's
        /// preferred number as the business phone, marked as the preferred type.
        /// </summary>
        private void OnHistoryToPbxContact(ICallHistoryEntry entry)
        {
            ToggleSelectedViewModel(CommunityViewModel);
            CommunityViewModel?.NavigateToAddContactCommand?.Execute(new ContactInfo
            {
                PreferredPhoneType = PhoneNumberType.Business,
                BusinessPhone = entry.PreferredNumber
            });

        }

        public INotificationViewModel NotificationViewModel { get; }

        public INpsViewModel NpsViewModel { get; }

        public IInvitationService InvitationService { get; }

        public IPaginationService PaginationService { get; }

        public IOutlookService OutlookService { get;}

        #region Event callbacks

        /// <summary>
        /// Simulates a participant leaving a button's session. It finds the button's last received
        /// update, removes the session whose Pid matches, and replays the update through
        /// OnSoUpdated. The stored object's Sessions array is replaced in place, so later replays
        /// start from the reduced list. If the button, its last update or the participant is
        /// missing, nothing happens.
        /// </summary>
        private void GatewayServiceOnFakeSoUpdated(object sender, FakeSoObject fakeSoObject)
        {
            var entry = ButtonStore.Buttons.FirstOrDefault(b => b.C9RefNum == fakeSoObject.Vcname)?.LastReceivedSo;
            var participant = entry?.Sessions.FirstOrDefault(s => s.Pid == fakeSoObject.Pid);
            if (participant == null) return;

            entry.Sessions = entry.Sessions.Except(new List<Session> { participant }).ToArray();
            
            OnSoUpdated(sender, new SoUpdatedEventArgs { SocketObject = entry });
        }

        /// <summary>
        /// The ref match is case-insensitive; an AudioConnected for a ref with no button is
        /// ignored.
        /// </summary>
        private void GatewayServiceOnAudioConnected(string c9RefNum)
        {
            ButtonStore.Buttons
                .FirstOrDefault(b => string.Equals(c9RefNum, b.C9RefNum, StringComparison.InvariantCultureIgnoreCase))
                ?.AudioConnected();
        }

        #endregion

        public IEventAggregator EventAggregator { get; }
        public ICommand HistoryToContactCommand { get; }
        public ICommand CloseViewCommand { get; }
        public DelegateCommand RingdownPrivacyChangedCommand { get; }
        public IButtonStore ButtonStore { get; }
        public IBroadcastService BroadcastService { get; }
        public IAudioDeviceManager AudioDeviceManager { get; }
        public IIntercomService IntercomService { get; }
        public IPbxManager PbxManager { get; }
        public ITranscriptionService TranscriptionService { get; }
        public IDeviceExclusivityService DeviceExclusivityService { get; }
        public IDynamicIntercomUserService DynamicIntercomUserService { get; }
        public IDynamicIntercomService DynamicIntercomService { get; }
        public ISoftLoginService SoftLoginService { get; }
        public IButtonPadViewModel ButtonPadViewModel { get; }
        public ICallHistoryViewModel HistoryViewModel { get; }
        public IApplicationSizeService ApplicationSizeService { get; }
        public ISettingsViewModel SettingsViewModel { get; }
        public ICommunityViewModel CommunityViewModel { get; }


        /// <summary>
        /// The setter is private, so views change only through ChangeSelectedViewModel. Any new
        /// value that is not a ButtonPadViewModel instance cancels the cloud hub's adjust-volume
        /// mode, and that includes null.
        /// </summary>
        public ISelectableViewModel SelectedViewModel
        {
            get => _selectedViewModel;
            private set
            {
                if (SetProperty(ref _selectedViewModel, value))
                {
                    if (!(value is ButtonPadViewModel))
                    {
                        _cloudHubService.TryCancelAdjustVolumeMode();
                    }
                }
            }
        }

        public bool DynamicIntercomEnabled
        {
            get => _dynamicIntercomEnabled;
            set => SetProperty(ref _dynamicIntercomEnabled, value);
        }

        /// <summary>
        /// Only a real change to false records the close time that ToggleDndCommand checks against.
        /// </summary>
        public bool IsDndMenuOpen
        {
            get => _dndMenuOpen;
            set
            {
                if (SetProperty(ref _dndMenuOpen, value) && !value)
                {
                    _dndMenuLastOpenTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, the KPI log and the trader dial pad close run on every
        /// assignment of true, even when the value did not change.
        /// </summary>
        public bool PaginationOpen
        {
            get => _paginationOpen;
            set
            {
                SetProperty(ref _paginationOpen, value);
                if (value)
                {
                    _logService.Kpi("Navigate Go-To Page");
                    _traderDialPadService.Close();
                }
            }
        }

        /// <summary>
        /// Only a real change to false records the close time that ToggleMasterVolumeCommand checks
        /// against.
        /// </summary>
        public bool IsMasterVolumeOpen
        {
            get => _isMasterVolumeOpen;
            set
            {
                if (SetProperty(ref _isMasterVolumeOpen, value) && !value)
                {
                    _masterVolumeLastOpenTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Holds the volume saved by MasterVolumeMute before muting. 0 means no volume was saved,
        /// and unmuting then falls back to 80.
        /// </summary>
        public int PreviousMasterVolume { get; set; }

        /// <summary>
        /// Values outside 0-100 are dropped with no notification. IsMasterMuted is updated before
        /// the change check, so it follows every in-range assignment. The side effects (cloud hub,
        /// button board, hardware, saved setting) run only when the value actually changes.
        /// Example: setting 0 while the volume is 60 makes IsMasterMuted true and pushes 0 to all
        /// four targets.
        /// </summary>
        public int MasterVolume
        {
           get => _masterVolume;
            set
            {
                if (value < 0 || value > 100)
                {
                    return;
                }

                IsMasterMuted = value < 1;
                if(SetProperty(ref _masterVolume, value))
                { 
                    _cloudHubService.SetMasterVolume(value);
                    _buttonBoardService.SetMasterVolume(value);
                    SetHardwareMasterVolume(value, IsMasterMuted);
                }
            }
        }

        /// <summary>
        /// Scales the 0-100 slider value to the engine's 0-255 range with integer division; for
        /// example 80 gives 80*255/100 = 204 and 33 gives 84. For an internal cloud hub profile,
        /// the primary speaker also gets a call with the log-curve value from
        /// CloudhubMasterVolumeLin2Log and the flag set to true. When muted, 0 replaces either
        /// value. Handset outputs on a different device than the speaker are pinned at 255. Finally
        /// the unscaled slider value is saved to the settings.
        /// </summary>
        public void SetHardwareMasterVolume(int value, bool muted)
        {
            var profile = AudioDeviceManager.AudioProfileService.AudioProfileStore.SelectedAudioProfile;
            int volLogical = AudioHelper.CloudhubMasterVolumeLin2Log(value);
            int vol = (value * 255) / 100;
            int loginVol = (volLogical * 255) / 100;

            if (AudioHelper.IsCloudHubInternal(profile))
            {
                _audioControl.SetSpeakerVolume(WebRtcEngineDevice.PRIMARY_SPEAKER, muted ? 0 : loginVol, true);
            }

            _audioControl.SetSpeakerVolume(WebRtcEngineDevice.PRIMARY_SPEAKER, muted ? 0 : vol, false);

            if (profile.SpeakerOutputDeviceGuid != profile.HandsetOutputDeviceGuid)
            {
                _audioControl.SetSpeakerVolume(WebRtcEngineDevice.L_HANDSET_SPEAKER, 255, false);
            }

            if (profile.SpeakerOutputDeviceGuid != profile.HandsetRightOutputDeviceGuid)
            {
                _audioControl.SetSpeakerVolume(WebRtcEngineDevice.R_HANDSET_SPEAKER, 255, false);
            }


            _applicationSettingsCacheService.AudioSettings.MasterVolume = value;
            _applicationSettingsCacheService.Save();
        }

        /// <summary>
        /// Mirrors the mute state onto the MasterVolumeMute function key, which is Active while
        /// muted. Only a real change updates the key.
        /// </summary>
        public bool IsMasterMuted
        {
            get => _isMasterMuted;
            set
            {
                if (SetProperty(ref _isMasterMuted, value))
                {

                    _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.MasterVolumeMute,
                                                               value
                                                                   ? FunctionState.Active
                                                                   : FunctionState.Inactive);
                }
            }
        }

        public int SpeakerHandsetLevel
        {
            get => _speakerHandsetLevel;
            set => SetProperty(ref _speakerHandsetLevel, value);
        }

        public int SpeakerMicLevel
        {
            get => _speakerMicLevel;
            set => SetProperty(ref _speakerMicLevel, value);
        }

        public int HandsetMicLevel
        {
            get => _handsetMicLevel;
            set => SetProperty(ref _handsetMicLevel, value);
        }

        public int HandsetMicLevelR
        {
            get => _handsetMicLevelR;
            set => SetProperty(ref _handsetMicLevelR, value);
        }

        public int NoOfMissedCalls
        {
            get => _noOfMissedCalls;
            set => SetProperty(ref _noOfMissedCalls, value);
        }

        public int NoOfNewConnections
        {
            get => _noOfNewConnections;
            set => SetProperty(ref _noOfNewConnections, value);
        }

        public bool SignalVisibility
        {
            get => _signalVisibility;
            set => SetProperty(ref _signalVisibility, value);
        }

        public ICommand HomeCommand { get; set; }
        public ICommand CommunityCommand { get; set; }
        public ICommand SettingsCommand { get; set; }
        public ICommand HistoryCommand { get; set; }
        public ICommand GoToPage { get; set; }
        public ICommand CloseDndCommand { get; }
        public ICommand ToggleDndEnabledCommand { get; }
        public ICommand TogglePbxDndCommand { get; }
        public ICommand ToggleIntercomDndCommand { get; }
        public ICommand SetDynamicIntercomReceiveCallCommand { get; }
        public ICommand ToggleSipDynamicIcmAutoAnswer { get; }

        public bool EnterpriseVisibility
        {
            get => _enterpriseVisibility;
            set => SetProperty(ref _enterpriseVisibility, value);
        }

        public bool NonInstantVoice
        {
            get => _nonInstantVoice;
            set => SetProperty(ref _nonInstantVoice, value);
        }

        public ICommand MasterVolumeMuteCommand { get; set; }
        public ICommand GlobalDisconnectCommand { get; set; }

        /// <summary>
        /// Turns the result of a button-store release into gateway actions for each call type.
        /// Released shoutdowns, hoots, ringdowns, intercoms and multicast groups are disconnected,
        /// and ringdowns listed as held are reconnected.
        /// </summary>
        private void ButtonStoreOnOnReleaseCall(IConnectionResult result, bool globalRelease = false, bool isShutDOwn = false)
        {
            // Each shoutdown button's selected audio device is resolved against IncomingCallDevice
            // and used as a group key. This produces one ShoutdownConnect(false) call per device,
            // carrying all refs for that device.
            var groupDevices = result
                .ToRelease.SelectMany(x => x.Match(CallType.Shoutdown))
                .Select(x => x.Underlying)
                .Cast<IButtonViewModel>()
                .GroupBy(x => x.AudioDeviceSelected.ToAudioDeviceTarget(AudioDeviceManager.IncomingCallDevice));
            foreach (var group in groupDevices){
                _gatewayService.ShoutdownConnect(
                    group.Select(x => x.C9RefNum).ToArray(),
                    false,
                    group.Key
                );
           }

            // All released hoots go in a single HootConnect(false) call on the incoming hoot
            // device. The call is skipped when there are none.
            var hootsToRelease = result.ToReleaseId(CallType.Hoot);
            if (hootsToRelease.Any())
            {
                _gatewayService.HootConnect(hootsToRelease, false, AudioDeviceManager.IncomingHootDevice);
            }

            // Ringdowns are disconnected one at a time, with the flag passed as true.
            foreach (var ringDownToRelease in result.ToReleaseId(CallType.Ringdown))
            {
                _gatewayService.DisconnectFromChannel(ringDownToRelease, true);
            }

            // An intercom that has a button view model is disconnected through the gateway. A SIP
            // dynamic intercom without a button only has its speed dial unlinked.
            foreach (var intercomToRelease in result.ToRelease.OfType<IntercomConnection>())
            {
                var button = ButtonStore.Buttons
                                        .FirstOrDefault(b => b.C9RefNum == intercomToRelease.Id);

                if (button is IIntercomViewModelBase viewModel)
                {
                    // The disconnect and the Dropping flag both run inside the gateway queue, so
                    // Dropping is set only after the disconnect has been issued in queue order.
                    _gatewayService.RunOnGatewayQueue(gateway =>
                    {
                        gateway.DisconnectFromChannel(viewModel.C9RefNum, false);
                        viewModel.Dropping = true;
                    });
                }
                else if (intercomToRelease.Underlying is SipIntercomCallInfo sip)
                {
                    (sip.TargetSpeedDial as ISipDynamicIntercomSpeedDialModel)?.UnLink();
                }
            }

            // Held ringdowns are re-originated with their own privacy setting and device instead
            // of being released. The cast assumes their Underlying is a RingDownViewModel.
            foreach (var ringDownToRestore in result
                                             .ToHold.OfType<RingDownConnection>())
            {
                _gatewayService.RingdownConnect(ringDownToRestore.Id,
                                                true,
                                                ((RingDownViewModel) ringDownToRestore.Underlying).Privacy,
                                                HoldTypeEnum.ReOriginate,
                                                ringDownToRestore.Device);
            }

            // Push-to-talk is switched off with no target device for each released multicast
            // group.
            foreach (var group in result
                                  .ToRelease.SelectMany(x => x.Match(CallType.Multicast))
                                  .OfType<GroupConnection>()
                                  .ToArray())
            {
                ((IGroupDialPadItem) group.Underlying).UpdateGroupPushToTalk(false, AudioDeviceTarget.None);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Chooses the starting master volume. Without audio control, nothing is set and the field
        /// stays -1. In PCoIP mode the saved setting is used directly. Otherwise the primary
        /// speaker volume is read from the gateway, and a negative reading falls back to the saved
        /// setting. A reading of 204 gives round(204*100/255) = 80, and 128 gives 50. For an
        /// internal cloud hub profile, that slider value is mapped through CloudhubMasterLog2Lin.
        /// The assignment then writes the value back to the hardware and settings through the
        /// setter.
        /// </summary>
        private void InitializeMasterVolume()
        {
            if(_audioControl is null)
            {
                return;
            }

            if (_vdiModeService.VdiMode == VdiMode.Pcoip)
            {
                MasterVolume = _applicationSettingsCacheService.AudioSettings.MasterVolume;
                return;
            }

            bool isCompatible = MineTra.Components.Gateway.AudioHelper.IsCloudHubInternal(AudioDeviceManager.AudioProfileService.AudioProfileStore.SelectedAudioProfile);
            
            var masterVolume = _gatewayService.GetSpeakerVolume(WebRtcEngineDevice.PRIMARY_SPEAKER, isCompatible);
            if (masterVolume >= 0)
            {
                int sliderValue = (int)Math.Round(((double)masterVolume * 100) / 255);
                int masterValueLimited = AudioHelper.CloudhubMasterLog2Lin(sliderValue);
                MasterVolume = isCompatible ? masterValueLimited : sliderValue;
                return;
            }
            
            MasterVolume = _applicationSettingsCacheService.AudioSettings.MasterVolume;
        }

        /// <summary>
        /// Runs on the dispatcher after login. DynamicIntercomEnabled reads EnterpriseVisibility,
        /// so it must stay after that line. NonInstantVoice is false only for the
        /// EnterpriseSingleUserSip application type.
        /// </summary>
        private void Initialize()
        {
            SetDefaultPositionAudio();
            EnterpriseVisibility = _userPreferenceCacheService.ApplicationType == ApplicationType.Enterprise;
            NonInstantVoice = !(_userPreferenceCacheService.ApplicationType == ApplicationType.EnterpriseSingleUserSip);
            InitializeMasterVolume();
            DynamicIntercomEnabled = EnterpriseVisibility && _userInfoCacheService.Value.ReadOnlySettings.DynamicIntercomEnabled;
        }

        /// <summary>
        /// Marked Conditional, so calls to it are removed from builds without the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        private void LogButtonBoardPressed(int buttonNumber, bool isKeyDown)
        {
            _logService.Info($"ButtonBoard pressed.  buttonNumber: {buttonNumber}, isKeyDown: {isKeyDown}");
        }

        /// <summary>
        /// Audio device failure, recovery and change events from the gateway are only re-published
        /// on the event aggregator for other subscribers.
        /// </summary>
        private void OnAudioDeviceFailed(WebRtcEngineDevice engineDevice)
        {
            EventAggregator.GetEvent<AudioDeviceFailed>().Publish(engineDevice);
        }

        private void OnAudioDeviceRecovered(WebRtcEngineDevice engineDevice)
        {
            EventAggregator.GetEvent<AudioDeviceRecovered>().Publish(engineDevice);
        }

        private void OnAudioDeviceChanged()
        {
            EventAggregator.GetEvent<AudioDeviceChanged>().Publish();
        }

        /// <summary>
        /// Maps the board index to a ref through the mapping service. An empty ref, an unknown ref
        /// or a button that is not IHardwareButtonPressAware is ignored. A found button always
        /// receives a press (true) from the ButtonBoard hardware type.
        /// </summary>
        private void OnButtonBoardSignal(int boardNumber)
        {
            var c9RefNum = _buttonBoardService.MappingService.GetIdByIndex(boardNumber);
            ((string.IsNullOrEmpty(c9RefNum)
                  ? null
                  : ButtonStore.Buttons
                               .FirstOrDefault(x => string.Equals(x.C9RefNum, c9RefNum))) as IHardwareButtonPressAware)
            ?.HardwarePress(true,
                            HardwareType.ButtonBoard);
        }

        /// <summary>
        /// Builds and sets up the view model for a new button. Global mute applies unless the
        /// button is excluded from it. A null result, or an intercom whose type is not Dynamic,
        /// stops here, before any layout or gateway setup.
        /// </summary>
        private void OnButtonCreated(CreatedButton createdButton)
        {
            var globalMute = !createdButton.Button.GlobalMuteExcluded
                           && _userPreferenceCacheService.General.GlobalMute;
            var button = _buttonFactory.CreateAndSetupButton(createdButton.Button);
            if (button is null or IIntercomViewModelBase {IntercomType: not IntercomType.Dynamic}) return;
            if(createdButton.AddToLayout)
            { 
                PaginationService.AddItem(button, createdButton.Page);
            }

            // Audio history comes from the shoutdown preference for VcType "sPK" or the intercom
            // preference for "iCM", compared case-sensitively. Any other type gets false.
            var audioHistoryForCommonButton = createdButton.Button.VcType.Equals("sPK") ? _userPreferenceCacheService.General.AudioHistoryEnableShoutdowns :
                                                createdButton.Button.VcType.Equals("iCM") ? _userPreferenceCacheService.General.AudioHistoryEnableIntercoms : false;

            // A button with Sfu equal to 1 is enabled for SFU when the user preference is on. It
            // is also enabled regardless of that preference when its VcType is "tv" or "hoot".
            if ((createdButton.Button.Sfu == 1 && _userPreferenceCacheService.General.SfuEnabled == true) 
           || (createdButton.Button.Sfu == 1 && (createdButton.Button.VcType.Equals("tv") || createdButton.Button.VcType.Equals("hoot"))))
            {
                _sfuService.SetEnabledSfuButtons(new string[] { createdButton.Button.C9RefNum });
            }
            //Prevent execution of further code if recording is pending
            if (RecordingStatusService.HasPendingRecordings)
                return;

            // Reached only when no recordings are pending. In that case the button is already in
            // the layout and SFU list but has not yet been set up on the gateway or registered
            // with the button board.
            button?.InitializeGateway(globalMute, audioHistoryForCommonButton, _privacyService.IsPrivacyDefaultOn);

            _buttonBoardService.ButtonCreated(button);
        }

        /// <summary>
        /// The lookup is case-insensitive, and a missing button is only logged. The warning tone
        /// session is cleared by passing an empty session list with no device and false flags. This
        /// method does not remove the button from ButtonStore itself.
        /// </summary>
        private void OnButtonDeleted(string c9RefNum)
        {
            var button = ButtonStore.Buttons.FirstOrDefault(x => string.Equals(x.C9RefNum, c9RefNum, StringComparison.InvariantCultureIgnoreCase));
            if (button == null)
            {
                _logService.Warn("Unable to find deleted button : " + c9RefNum);
                return;
            }

            PaginationService.RemoveButton(c9RefNum);
            _warningToneService.UpdateSession(button.C9RefNum, false, false, AudioDeviceTarget.None, new List<Session>(), false);
            _cloudHubService.RemoveButton(button);
        }

        /// <summary>
        /// This lookup is case-sensitive, unlike the one used for deletion. The new label is also
        /// pushed to the button board.
        /// </summary>
        private void OnButtonLabelChanged(ButtonLabelChangeInfo buttonLabelChangeInfo)
        {
            var button = ButtonStore.Buttons.FirstOrDefault(x => x.C9RefNum.Equals(buttonLabelChangeInfo.C9RefNum));

            if (button == null)
            {
                return;
            }

            button.ButtonLabel = buttonLabelChangeInfo.NewLabel;
            _buttonBoardService.ButtonLabelChanged(button);
        }

        /// <summary>
        /// Re-sorts the view by ButtonNumber and reapplies the default speaker pans, which depend
        /// on the buttons' positions.
        /// </summary>
        private void OnButtonMoved(int buttonId)
        {
            CollectionViewSource.GetDefaultView(ButtonStore.Buttons).Refresh();
            SetDefaultPositionAudio();
        }

        /// <summary>
        /// Runs for every button, not only the one involved, so all notification sounds and
        /// ringdown ringback tones stop together.
        /// </summary>
        private void OnGatewayServiceException(string obj)
        {
            foreach (var dialPadItem in ButtonStore.Buttons)
            {
                _soundPlayer.StopNotification(dialPadItem.C9RefNum);
                (dialPadItem as RingDownViewModel)?.StopRingbackTone();
            }
        }

        public ICommand ToggleMasterVolumeCommand { get; }

        public ICommand ToggleDndCommand { get; }

     
        /// <summary>
        /// Stores the login manager that ShutDown uses for the logout; it may be replaced by a
        /// later call.
        /// </summary>
        public void RegisterLoginManager(ILoginManager loginManager)
        {
            _loginManager = loginManager;
        }

        /// <summary>
        /// Closes the right flyout and turns click mode off before the button store releases every
        /// call. The fromBB flag is passed through to the store unchanged.
        /// </summary>
        public void OnGlobalRelease(bool fromBB = false)
        {
            EventAggregator.GetEvent<CloseFlyout>().Publish(FlyoutLocation.Right);
            _uiClickModeService.ChangeMode(UIClickMode.Off);
            ButtonStore.GlobalRelease(fromBB, null);
            _logService.Kpi("Global Release");
        }

        /// <summary>
        /// Toggles mute while remembering the volume. Example: at 60, muting stores 60 in
        /// PreviousMasterVolume and sets 0; unmuting restores 60 and clears the stored value to 0.
        /// If the volume reached 0 some other way, nothing was stored, so unmuting sets 80.
        /// </summary>
        public void MasterVolumeMute()
        {
            if (IsMasterMuted)
            {
                if (PreviousMasterVolume < 1)
                {
                    MasterVolume = 80;
                }
                else
                {
                    MasterVolume = PreviousMasterVolume;
                }

                PreviousMasterVolume = 0;
                return;
            }

            PreviousMasterVolume = MasterVolume;
            MasterVolume = 0;
        }

        private void OnHandsetLevelChanged(int level)
        {
            SpeakerHandsetLevel = level;
        }

        private void OnHandsetMicLevelChanged(int level)
        {
            HandsetMicLevel = level;
        }

        private void OnHandsetMicLevelChangedR(int level)
        {
            HandsetMicLevelR = level;
        }

        /// <summary>
        /// Runs on a background thread. The login flag and the start of the activity indicator
        /// happen at once, while Initialize is queued on the dispatcher. The NPS view is
        /// initialized only when the NPS service says to show it. The feature announcement service
        /// is initialized before its DisplayFeatureAnnouncement flag is read.
        /// </summary>
        private void OnLoginCompleted(UserInfo userInfo)
        {
            _isLoginCompleted = true;

            DndService.OnLoginCompleted();

            _rxTxActivityIndicatorService.Start();
            _dispatcherProvider.Dispatcher.BeginInvoke((Action)Initialize);

            if (_npsService.DisplayNps())
            {
                NpsViewModel.Initialize();
            }

            _featureAnnouncementService.Init();

            if (_featureAnnouncementService.DisplayFeatureAnnouncement)
            {
                _dispatcherProvider.Dispatcher.BeginInvoke((Action)(() =>
                {
                    EventAggregator.GetEvent<OpenChildWindow>()
                                   .Publish(typeof(FeatureAnnouncementView));
                }));
            }
        }

        /// <summary>
        /// Returns a completion source rather than a task; callers await its Task.
        /// RunContinuationsAsynchronously keeps those awaiting continuations from running inline
        /// inside the dispatcher lambda that calls SetResult. Without a started action queue, the
        /// source completes at once and the buttons are left as they are.
        /// </summary>
        public async Task<TaskCompletionSource<object>> OnLogOff()
        {
            _remoteControllerManager.OnLogOff();
            // Returns to the button pad first, letting the open view run its unload.
            ChangeSelectedViewModel(ButtonPadViewModel);
            var completionSource = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);

            if (_concurrentActionPriorityQueue?.IsStarted ?? false)
            {
                _concurrentActionPriorityQueue.Enqueue(() =>
                {
                    _rxTxActivityIndicatorService.Stop();
                    
                    // Dispatcher.Invoke with an async lambda returns at its first await, so the
                    // flag reset and SetResult run at the end of the lambda, after the unsubscribe,
                    // the delay and the disposal have finished.
                    _dispatcherProvider.Dispatcher.Invoke(async () =>
                    {
                        await _gatewayService.RunOnGatewayQueueAsync(gateway =>
                        {
                            foreach (var button in ButtonStore.Buttons)
                            {
                                gateway.UnSubscribeFromChannel(button.C9RefNum);
                            }
                        });

                        // The 3 second wait separates unsubscribing every channel from disposing
                        // the buttons.
                        await _taskFactory.Delay(TimeSpan.FromSeconds(3));

                        await _gatewayService.RunOnGatewayQueueAsync(gateway =>
                        {
                            foreach (var button in ButtonStore.Buttons)
                            {
                                if (button is ILogOffActivityAwareButton logOffActivityAwareButton)
                                {
                                    logOffActivityAwareButton.OnLogOff();
                                }

                                // Shoutdowns are detached from the wave-file expiry event before
                                // disposal, so the expiration manager no longer calls into a
                                // disposed button.
                                if (button is ShoutDownViewModel shoutDown)
                                {
                                    _waveFileExpirationManager.WaveFileExpired -= shoutDown.OnWaveFileExpired;
                                }

                                button.Dispose();
                            }

                            // The store is cleared on the gateway queue only after every button
                            // has been disposed.
                            ButtonStore.Clear();
                        });

                        _isLoginCompleted = false;
                        completionSource.SetResult(null);
                    });
                });

                // Runs right after enqueueing, before the queued teardown has finished.
                DndService.OnLogoff();
                return completionSource;
            }

            DndService.OnLogoff();
            completionSource.SetResult(null);
            return completionSource;
        }

        /// <summary>
        /// Copies the unseen count into both this badge and the history view.
        /// </summary>
        private void OnRefreshMissedCalls(object sender, EventArgs args)
        {
            NoOfMissedCalls = _callHistoryService.GetUnseenCallHistoryCount();
            HistoryViewModel.NoOfMissedCalls = NoOfMissedCalls;
        }

        private void OnNewConnection(int noOfNewConnections)
        {
            NoOfNewConnections = noOfNewConnections;
        }

        /// <summary>
        /// Executes a diagnostic push-to-talk command addressed by Vcname. Any exception inside it
        /// is caught and logged together with the command fields. That includes a non-numeric
        /// Device in Convert.ToInt32 and a null appearance.
        /// </summary>
        private void OnPushToTalk(PushToTalkPayload pushToTalk)
        {
            try
            {
                _logService.Info($"Processsing diag command : c9RefNum={pushToTalk.Vcname} ptt={pushToTalk.PushToTalk} device={pushToTalk.Device} dialDigits={pushToTalk.DialDigits}");

                if (DrameNix.Common.CallButtonTypes.GetCallType(pushToTalk.Vcname) == CallType.Shoutdown ||
                    DrameNix.Common.CallButtonTypes.GetCallType(pushToTalk.Vcname) == CallType.Ringdown ||
                    DrameNix.Common.CallButtonTypes.GetCallType(pushToTalk.Vcname) == CallType.Intercom ||
                    DrameNix.Common.CallButtonTypes.GetCallType(pushToTalk.Vcname) == CallType.Hoot)
                {
                    // DynamicP2PInitiate on an intercom ref refreshes the dynamic intercom users,
                    // searches them with DialDigits and calls the first match. When nothing
                    // matches, the command ends there.
                    if (DrameNix.Common.CallButtonTypes.GetCallType(pushToTalk.Vcname) == CallType.Intercom && pushToTalk.Property == "DynamicP2PInitiate")
                    {
                        DynamicIntercomUserService.GetDynamicIntercomUsers();
                        var results = DynamicIntercomUserService.Search(pushToTalk.DialDigits).ToList();
                        if (!results.Any())
                        {
                            return;
                        }

                        DynamicIntercomUserService.OnGroupDynamicIntercomCall(new List<IDynamicIntercomUser>
                        {
                            results.OfType<IDynamicIntercomUser>().FirstOrDefault()
                        }, default(InvokeSource));

                        return;
                    }

                    // The ref match is case-insensitive; a ref with no button ends the command.
                    var diagButton = ButtonStore.Buttons
                                                .FirstOrDefault(x => x.C9RefNum.Equals(pushToTalk.Vcname,
                                                                                       StringComparison.InvariantCultureIgnoreCase));

                    if (diagButton == null)
                    {
                        return;
                    }

                    // Skips commands that would change nothing: a non-hoot button that already has
                    // the same push-to-talk state on the same device target. For example, a
                    // shoutdown that is already talking receives ptt true with its current device.
                    // Hoot commands are always forwarded.
                    if (CallButtonTypes.GetCallType(pushToTalk.Vcname) != CallType.Hoot
                       && diagButton.PushToTalk == pushToTalk.PushToTalk
                       && (int)diagButton.AudioDeviceType.ToString().ToAudioDeviceTarget() == Convert.ToInt32(
                            pushToTalk
                                .Device))
                    {
                        return;
                    }

                    ((IDiagnosticProcessorButtonPressAware)diagButton).DiagnosticProcessorInvoke(pushToTalk.PushToTalk, (AudioDeviceTarget)Convert.ToInt32(pushToTalk.Device));
                }

                // Collects appearances across all extensions whose ref matches case-insensitively,
                // and every branch uses only the first one. When nothing matches, FirstOrDefault
                // returns null, and the resulting exception is caught below.
                if (DrameNix.Common.CallButtonTypes.GetCallType(pushToTalk.Vcname) == CallType.LineAppearance)
                {
                    var appearances = _cdtManager.Extensions.SelectMany(x => x.Appearances.Where(y => y.C9RefNum.Equals(pushToTalk.Vcname, StringComparison.InvariantCultureIgnoreCase)));

                    if (appearances == null)
                    {
                        _logService.Error($"Error processsing diag command invalid appearence: c9RefNum={pushToTalk.Vcname} ptt={pushToTalk.PushToTalk} device={pushToTalk.Device} dialDigits={pushToTalk.DialDigits}");
                        return;
                    }

                    if (pushToTalk.PushToTalk)
                    {
                        // With an empty Property and some digits, the digits are dialled on the
                        // appearance's extension, but only if it has one and its state is neither
                        // AllBusy nor Active. With no digits, the appearance itself is invoked on
                        // the given device.
                        if (pushToTalk.Property == string.Empty)
                        {
                            if (!(pushToTalk.DialDigits == string.Empty))
                            {
                                if (!(appearances.FirstOrDefault().ExtensionViewModel == null)
                                    && !(appearances.FirstOrDefault().State == CdtState.AllBusy)
                                    && !(appearances.FirstOrDefault().State == CdtState.Active))
                                {
                                    _cdtManager.InvokeNumber(appearances.FirstOrDefault().ExtensionViewModel,
                                                             pushToTalk.DialDigits, 
                                                             InvokeSource.Diagnostic, 
                                                             false, 
                                                             false, 
                                                             (AudioDeviceTarget)Convert.ToInt32(pushToTalk.Device),
                                                             null,
                                                             pushToTalk.Vcname);
                                }
                            }
                            else
                            {
                                _cdtManager.InvokeLineAppearance(
                                   appearances.FirstOrDefault(),
                                   InvokeSource.Diagnostic,
                                   CloudDialToneInvokeMode.None,
                                   (AudioDeviceTarget)Convert.ToInt32(pushToTalk.Device));
                            }
                        }

                        // The other Property values map one-to-one onto CDT manager actions. The
                        // AndDial variants also open the dial-tone dial pad, pre-filled with
                        // DialDigits, on the given device.
                        if (pushToTalk.Property == "HoldCall")
                        {
                            _cdtManager.HoldCall(appearances.FirstOrDefault(), InvokeSource.Diagnostic);
                        }

                        if (pushToTalk.Property == "TransferHold")
                        {
                            _cdtManager.TransferHold(
                                appearances.FirstOrDefault(), InvokeSource.Diagnostic, false);
                        }

                        if (pushToTalk.Property == "TransferHoldAndDial")
                        {
                            _cdtManager.TransferHold(appearances.FirstOrDefault(), InvokeSource.Diagnostic, false);
                            ButtonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.Diagnostic, (AudioDeviceTarget)Convert.ToInt32(pushToTalk.Device), null, pushToTalk.DialDigits);
                        }

                        if (pushToTalk.Property == "CompleteTransfer")
                        {
                            _cdtManager.CompleteTransfer(appearances.FirstOrDefault(), InvokeSource.Diagnostic);
                        }

                        if (pushToTalk.Property == "ConferenceHold")
                        {
                            _cdtManager.ConferenceHold(appearances.FirstOrDefault(), InvokeSource.Diagnostic, false);
                        }

                        if (pushToTalk.Property == "ConferenceHoldAndDial")
                        {
                            _cdtManager.ConferenceHold(appearances.FirstOrDefault(), InvokeSource.Diagnostic, false);
                            ButtonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.Diagnostic, (AudioDeviceTarget)Convert.ToInt32(pushToTalk.Device), null, pushToTalk.DialDigits);
                        }

                        // The completion used follows the manager's UseUnsupervisedConference
                        // switch.
                        if (pushToTalk.Property == "CompleteConference")
                        {
                            if (_cdtManager.UseUnsupervisedConference)
                            {
                                _cdtManager.CompleteUnsupervisedConference(
                                    appearances.FirstOrDefault(), InvokeSource.Diagnostic);
                            }
                            else
                            {
                                _cdtManager.CompleteConference(
                                    appearances.FirstOrDefault(), InvokeSource.Diagnostic);
                            }
                        }

                        // Accepting is tried only from the ringing, busy or held states listed
                        // here; in any other state the command does nothing.
                        if (pushToTalk.Property == "AcceptCall")
                        {
                            if (appearances.FirstOrDefault().State == CdtState.URing
                                || appearances.FirstOrDefault().State == CdtState.IRing
                                || appearances.FirstOrDefault().State == CdtState.GRing
                                || appearances.FirstOrDefault().State == CdtState.UBusy
                                || appearances.FirstOrDefault().State == CdtState.PeerRing
                                || appearances.FirstOrDefault().State == CdtState.PeerPreRing
                                || appearances.FirstOrDefault().State == CdtState.IHold
                                || appearances.FirstOrDefault().State == CdtState.IConferenceHold
                                || appearances.FirstOrDefault().State == CdtState.ITransferHold
                                || appearances.FirstOrDefault().State == CdtState.UTransferHold
                                || appearances.FirstOrDefault().State == CdtState.UConferenceHold)
                            { 
                                _cdtManager.AcceptCallAsync(pushToTalk.Vcname);
                            }
                        }
                    }
                    else
                    {
                        // Releasing push-to-talk on a line appearance always auto-drops it,
                        // whatever Property holds.
                        _cdtManager.AutoDropLineAppearance(appearances.FirstOrDefault());
                    }
                }


                // CDT Extension keys 
                var fieldName = "cDT-";
                // A Vcname of the form "cDT-<name>", for example "cDT-Desk" giving "Desk",
                // addresses a PBX extension by display name, case-insensitively. Push-to-talk
                // invokes the extension's appearance with InstanceId 1, and release runs that
                // appearance's release command. This check runs independently of the call-type
                // blocks above.
                if (pushToTalk.Vcname.StartsWith(fieldName))
                {
                    var extensionName = pushToTalk.Vcname.Substring(fieldName.Length);
                    var call = PbxManager.CallStore.Calls.FirstOrDefault(
                                                                         x => x.DisplayExtension.Equals(extensionName, StringComparison.InvariantCultureIgnoreCase));
                    var extension = PbxManager.Extensions.FirstOrDefault(
                                                                         x => x.DisplayName.Equals(extensionName, StringComparison.InvariantCultureIgnoreCase));
                    if(extension != null)
                    {
                        var appearance = extension.Appearances.FirstOrDefault(x => x.InstanceId.Equals(1));
                        if (appearance != null)
                        {
                            if(pushToTalk.PushToTalk)
                            {
                                appearance.InvokeCommand.Execute(null);
                            }
                            else
                            {
                                appearance.ReleaseCommand.Execute(null);
                            }
                           
                        }
                    }
                }
               


            }catch(Exception e)
            {
                _logService.Error($"Error processsing diag command : c9RefNum={pushToTalk.Vcname} ptt={pushToTalk.PushToTalk} device={pushToTalk.Device} dialDigits={pushToTalk.DialDigits} Exception=${e}");
            }
        }

        /// <summary>
        /// Routes an update by the call type of its name. Line appearances, hoots and TV go to the
        /// parser returned by the locator, and a missing parser drops the update. Every other type
        /// goes to DefaultSoUpdateHandling.
        /// </summary>
        private void OnSoUpdated(object sender, SoUpdatedEventArgs ea)
        {
            if (DrameNix.Common.CallButtonTypes.GetCallType(ea.SocketObject.SoName) == CallType.LineAppearance)
            {
                var soParsingService = _soParsingServiceLocator.GetService(CallType.LineAppearance);

                if (soParsingService != null)
                {
                    // The appearance may be null when no extension has this ref, and it is still
                    // passed to the parser.
                    var appearance = _cdtManager.Extensions.SelectMany(e => e.Appearances).FirstOrDefault(a => a.C9RefNum == ea.SocketObject.SoName);
                    soParsingService.Parse(ea.SocketObject, appearance);
                   
                    ToggleStartStopWaveFileExpiringTimer(appearance);
                }
            }
            else if (DrameNix.Common.CallButtonTypes.GetCallType(ea.SocketObject.SoName) == CallType.Hoot)
            {
                var soParsingService = _soParsingServiceLocator.GetService(CallType.Hoot);

                if (soParsingService != null)
                {

                    // Only non-multicast hoot buttons are parsed here; anything else with this ref
                    // drops the update.
                    var selectedItem = ButtonStore.Buttons.FirstOrDefault(x => string.Equals(x.C9RefNum, ea.SocketObject.SoName)) as NonMultiCastHootViewModel;

                    if (selectedItem == null)
                    {
                        return;
                    }

                    soParsingService.Parse(ea.SocketObject, selectedItem);
                    ToggleStartStopWaveFileExpiringTimer(selectedItem);
                }
            }
            else if (DrameNix.Common.CallButtonTypes.GetCallType(ea.SocketObject.SoName) == CallType.Tv)
            {
                var soParsingService = _soParsingServiceLocator.GetService(CallType.Tv);

                if (soParsingService != null)
                {

                    // TV updates are parsed but do not touch the wave-file expiry timers.
                    var selectedItem = ButtonStore.Buttons.FirstOrDefault(x => string.Equals(x.C9RefNum, ea.SocketObject.SoName)) as TvAudioViewModel;

                    if (selectedItem == null)
                    {
                        return;
                    }

                    soParsingService.Parse(ea.SocketObject, selectedItem);
                }
            }
            else
            {
                DefaultSoUpdateHandling(ea.SocketObject);
            }
        }

        /// <summary>
        /// Applies an update to the button with the same ref, matched case-sensitively. It then
        /// refreshes the state that depends on any button talking and reconsiders recording timers
        /// and auto-connect.
        /// </summary>
        private void DefaultSoUpdateHandling(SocketObject so)
        {
            var selectedItem = ButtonStore.Buttons.FirstOrDefault(x => string.Equals(x.C9RefNum, so.SoName));

            if (selectedItem == null)
            {
                _logService.Warn($"WARNING! SocketObject for non-existent button " + so.SoName);
                
                // A recording file name on an update with no button is logged as an error, because
                // no button exists to attach it to.
                var recordingFileName = ButtonViewModelExtensions.RecordingFileName(so);
                if (!string.IsNullOrEmpty(recordingFileName))
                {
                    _logService.Error("CRITICAL ISSUE - Incoming recording file with no possibility to connect to AR: " + recordingFileName);
                }

                return;
            }

            // Push-to-talk state is applied before the general update. Later steps (signal,
            // taskbar, positional audio, auto-connect) read the updated state. The taskbar and
            // signal refresh is deferred to the dispatcher.
            selectedItem.UpdatedPushToTalk(so);
            selectedItem.SoUpdated(so);
            _dispatcherProvider.Dispatcher.BeginInvoke((Action)(() =>
            {
                SetTaskbar();
                SetSignalVisibility();
            }));
            SetPositionAudio(selectedItem as ButtonViewModel);
            // Stored so that GatewayServiceOnFakeSoUpdated can later replay an edited copy of this
            // update.
            selectedItem.LastReceivedSo = so;
            ToggleStartStopWaveFileExpiringTimer(selectedItem);

            if (selectedItem is IShoutDownViewModel shoutDownViewModel)
            {
                SetupAutoConnect(shoutDownViewModel);
            }
        }

        /// <summary>
        /// Recomputes the whole set of items whose recordings the wave-file expiration manager
        /// should track. This only happens when voice recording is on and the triggering item
        /// reports a change that affects recording.
        /// </summary>
        private void ToggleStartStopWaveFileExpiringTimer(IDialPadItem selectedItem)
        {
            if (!_userPreferenceCacheService.General.VoiceRecording)
            {
                return;
            }

            if ((selectedItem is IButtonDialPadItem buttonDialPadItem && !buttonDialPadItem.StateChangeAffectsRecording())
             || (selectedItem is ICdtExtensionAppearanceModel appearanceModel && !appearanceModel.RecordingChanged))
            {
                return;
            }

            // Keeps busy buttons only. It drops buttons with recording on demand enabled but not
            // currently on, and all multicast and status-page buttons.
            var allButtons = ButtonStore.Buttons.Where(b =>
            {
                if (!b.IsBusy)
                {
                    return false;
                }

                if (b is IRecordingOnDemandAware {RecordingOnDemandEnabled: true, RecordingOnDemand: false})
                {
                    return false;
                }

                return b.CallType is not (CallType.Multicast or CallType.StatusPage);
            })
            .ToList();

            // Non-talker hoots are left out unless the user's hoot info forces recording. Missing
            // user or hoot info counts as not forced.
            var noneHootsButtons = allButtons
                                   .OfType<NonMultiCastHootViewModel>()
                                   .Where(b => !b.Button.IsTalker && !(_userInfoCacheService.Value?.HootInfo?.ForceRecorded ?? false));
            // CDT appearances join the set only when they have a recording file and recording is
            // on.
            var cdtButtons = _cdtManager.Extensions.SelectMany(x => x.Appearances)
                                        .Where(app => !string.IsNullOrEmpty(app.RecordingFile) && app.IsRecordingOn);

            // We remove the per call handling
            var dialPadItems = allButtons.Except<IDialPadItem>(noneHootsButtons)
                                         .Union(cdtButtons)
                                         .ToList();

            // The full recomputed list is handed over each time, not just selectedItem.
            _waveFileExpirationManager.ControlDialPadDevices(dialPadItems);
        }

        private void OnSpeakerMicLevelChanged(int level)
        {
            SpeakerMicLevel = level;
        }

        /// <summary>
        /// When positional audio is on, applies the fixed pan of every button in the user info
        /// whose VcType is "sPK" or "hoot" (case-sensitive). SpeakerPosition 0 gives gains (1.4,
        /// 0), 1 gives (1, 1) and 2 gives (0, 1.4). Other positions leave the pan untouched.
        /// Nothing happens before user info is loaded.
        /// </summary>
        private void SetDefaultPositionAudio()
        {
            var position = 0;

            if(_userInfoCacheService.Value == null)
            {
                return;
            }
            if (_userPreferenceCacheService.AudioSpkr.PositionalAudio)
            {
                foreach (var button in _userInfoCacheService.Value.ButtonArr
                                                            .Where(x => x.VcType.Equals("sPK") || x.VcType.Equals("hoot")))
                {
                    switch (button.SpeakerPosition)
                    {
                        case 0:
                            _audioControl.SetOutputVolumePan(button.C9RefNum, 1.4f, 0.0f);
                            break;
                        case 1:
                            _audioControl.SetOutputVolumePan(button.C9RefNum, 1f, 1f);
                            break;
                        case 2:
                            _audioControl.SetOutputVolumePan(button.C9RefNum, 0.0f, 1.4f);
                            break;
                    }

                    if (position++ >= 2)
                    {
                        position = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Only shoutdowns are panned here. With positional audio on, a shoutdown is centred at
        /// (1.2, 1.2) if it is talking while PositionalActiveCenter is set, or if its handset is
        /// on. Because &amp;&amp; binds before ||, the handset case needs no preference. Otherwise
        /// the button returns to its SpeakerPosition pan, as in SetDefaultPositionAudio. With
        /// positional audio off, talking gives (1.414, 1.414) and idle gives (1, 1).
        /// </summary>
        private void SetPositionAudio(ButtonViewModel buttonViewModel)
        {
            if (!(buttonViewModel is ShoutDownViewModel))
            {
                return;
            }

            if (_userPreferenceCacheService.AudioSpkr.PositionalAudio)
            {
                if (buttonViewModel.PushToTalk &&
                 _userPreferenceCacheService.AudioSpkr.PositionalActiveCenter ||
                 buttonViewModel.IsHandsetOn)
                {
                    _audioControl.SetOutputVolumePan(buttonViewModel.C9RefNum, 1.2f, 1.2f);
                }
                else
                {
                    switch (buttonViewModel.Button.SpeakerPosition)
                    {
                        case 0:
                            _audioControl.SetOutputVolumePan(buttonViewModel.C9RefNum, 1.4f, 0.0f);
                            break;
                        case 1:
                            _audioControl.SetOutputVolumePan(buttonViewModel.C9RefNum, 1f, 1f);
                            break;
                        case 2:
                            _audioControl.SetOutputVolumePan(buttonViewModel.C9RefNum, 0.0f, 1.4f);
                            break;
                    }
                }
            }
            else
            {
                if (buttonViewModel.PushToTalk)
                {
                    _audioControl.SetOutputVolumePan(buttonViewModel.C9RefNum, 1.414f, 1.414f);
                }
                else
                {
                    _audioControl.SetOutputVolumePan(buttonViewModel.C9RefNum, 1f, 1f);
                }
            }
        }

        /// <summary>
        /// True when any gateway button is talking.
        /// </summary>
        private void SetSignalVisibility()
        {
            SignalVisibility = ButtonStore.Buttons.Any(x => x.IsGatewayButton && x.PushToTalk);
        }

        /// <summary>
        /// Publishes whether any button at all is talking.
        /// </summary>
        private void SetTaskbar()
        {
            EventAggregator.GetEvent<MicrophoneStateChanged>()
                           .Publish(ButtonStore.Buttons.Any(x => x.PushToTalk));
        }

        /// <summary>
        /// Runs after each default update of a shoutdown. If this button's ref equals the
        /// SpkrAutoConnectVc preference (case-sensitive) and the button is not talking, it is
        /// invoked with a tone. The preferred button is therefore invoked again whenever an update
        /// leaves it idle.
        /// </summary>
        private void SetupAutoConnect(IShoutDownViewModel button)
        {
            if(button is null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(_userPreferenceCacheService.General.SpkrAutoConnectVc)
             && button.C9RefNum.Equals(_userPreferenceCacheService.General.SpkrAutoConnectVc)
             && !button.PushToTalk)
            {
                button.Invoke(CompositeInvokeMode.Tone, InvokeSource.None);
            }
        }

        /// <summary>
        /// Reacts to the button board or cloud hub I/O device being plugged in or out, and only for
        /// Enterprise users after login.
        /// </summary>
        private void OnUsbChanged(DeviceInfo deviceInfo)
        {
            var userPreferences = _userPreferenceCacheService;
            if (userPreferences is null || !_isLoginCompleted || userPreferences.ApplicationType != ApplicationType.Enterprise)
            {
                return;
            }

            // Adding the button board while its preferences exist opens settings on the button
            // board page. Removing it, or adding it without preferences, moves a visible
            // button-board page to the audio wizard, otherwise unloads that page. Either way the
            // page is then disabled.
            if (Equals(deviceInfo, KnownDevices.C9ButtonBoard))
            {
                if (deviceInfo.IsAdded && _buttonBoardPreferenceCacheService.ButtonBoard is not null)
                {
                    SettingsViewModel.OpenMode = QuabeVia.Components.Settings.SettingsViewModel.SettingsMode.ButtonBoard;
                    ChangeSelectedViewModel(SettingsViewModel);
                }
                else
                {
                    var buttonBoardSettingsViewModel = SettingsViewModel.SettingsViewModels.OfType<IButtonBoardViewModel>().FirstOrDefault();
                    if (buttonBoardSettingsViewModel is not null)
                    {
                        if (SettingsViewModel.SelectedViewModel is IButtonBoardViewModel)
                        {
                            SettingsViewModel.OpenMode = QuabeVia.Components.Settings.SettingsViewModel.SettingsMode.AudioWizard;
                            ChangeSelectedViewModel(SettingsViewModel);
                        }
                        else
                        {
                            buttonBoardSettingsViewModel.OnUnloaded();
                        }

                        buttonBoardSettingsViewModel.Enabled = false;
                    }
                }
            }

            // Adding the cloud hub I/O while the button-board page is shown switches to the audio
            // wizard and disables the button-board page. Removing it treats the cloud hub settings
            // page the way the button board branch treats its own page.
            if (Equals(deviceInfo, KnownDevices.C9CloudHubIo))
            {
                if (deviceInfo.IsAdded)
                {
                    if ((SettingsViewModel.SelectedViewModel is IButtonBoardViewModel))
                    {
                        SettingsViewModel.OpenMode = QuabeVia.Components.Settings.SettingsViewModel.SettingsMode.AudioWizard;
                        ChangeSelectedViewModel(SettingsViewModel);

                        var buttonBoardSettingsViewModel = SettingsViewModel.SettingsViewModels.OfType<IButtonBoardViewModel>().FirstOrDefault();
                        if (buttonBoardSettingsViewModel is not null)
                        {
                            buttonBoardSettingsViewModel.Enabled = false;
                        }
                    }
                }
                else
                {
                    var cloudHubSettingsViewModel = SettingsViewModel.SettingsViewModels.OfType<ICloudHubSettingsViewModel>().FirstOrDefault();
                    if (cloudHubSettingsViewModel is not null)
                    {
                        if (SettingsViewModel.SelectedViewModel is ICloudHubSettingsViewModel)
                        {
                            SettingsViewModel.OpenMode = QuabeVia.Components.Settings.SettingsViewModel.SettingsMode.AudioWizard;
                            ChangeSelectedViewModel(SettingsViewModel);
                        }
                        else
                        {
                            cloudHubSettingsViewModel.OnUnloaded();
                        }

                        cloudHubSettingsViewModel.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless a login manager was registered. Otherwise it awaits a logout with
        /// the reason "Logout User Shutdown".
        /// </summary>
        public async Task ShutDown()
        {
            if (_loginManager != null)
            {
                await _loginManager.DoLogout("Logout User Shutdown", false, false, true, true);
            }
        }

        public ICommand ToggleSearchCommand { get; }

        #region Public methods

        /// <summary>
        /// Closes pagination, the trader dial pad and the DND menu before the view change. The
        /// change itself can still be rejected by the current view.
        /// </summary>
        public void CloseOpenInterfacesAndChangeView(ISelectableViewModel viewModel)
        {
            PaginationOpen = false;
            _traderDialPadService.Close();
            CloseDnd();
            ChangeSelectedViewModel(viewModel);
        }

        #endregion
        public IPaginationLayoutEditService PaginationLayoutEditService { get; }

        #region Private methods

        /// <summary>
        /// The current view can veto the switch by returning false from OnUnloaded; with no current
        /// view, the switch is never vetoed. On success, the new view is loaded, any view other
        /// than the button pad closes pagination and the trader dial pad, and the
        /// community/settings size mode follows. Click mode is turned off even when the switch is
        /// rejected. Returns whether the switch happened.
        /// </summary>
        private bool ChangeSelectedViewModel(ISelectableViewModel newViewModel)
        {
            var unloadRejected = !SelectedViewModel?.OnUnloaded() ?? false;
            if (!unloadRejected)
            {
                SelectedViewModel = newViewModel;
                SelectedViewModel?.OnLoaded();

                if (SelectedViewModel != ButtonPadViewModel)
                {
                    PaginationOpen = false;
                    _traderDialPadService.Close();
                }

                ApplicationSizeService.ToggleCommunitySettings(SelectedViewModel != ButtonPadViewModel);
            }

            _uiClickModeService.ChangeMode(UIClickMode.Off);
            return !unloadRejected;
        }

        /// <summary>
        /// A view that is already selected toggles back to the button pad. For history, the unseen
        /// count is reset and divert statuses are loaded even when the toggle closes the view. The
        /// KPI is logged in both directions.
        /// </summary>
        private void ToggleSelectedViewModel(ISelectableViewModel newViewModel)
        {
            ChangeSelectedViewModel(newViewModel.Selected ? ButtonPadViewModel : newViewModel);
            
            if (newViewModel == HistoryViewModel)
            {
                _callHistoryService.ResetUnseenCallHistoryCount();
                NoOfMissedCalls = _callHistoryService.GetUnseenCallHistoryCount();
                HistoryViewModel.NoOfMissedCalls = NoOfMissedCalls;
                HistoryViewModel.LoadExtensionDivertStatusesAsync();
            }

            if (newViewModel is ICommunityViewModel)
            {
                _logService.Kpi("Navigate Community");
            }
            else if (newViewModel is ICallHistoryViewModel)
            {
                _logService.Kpi("Navigate History");
            }
            else if (newViewModel is ISettingsViewModel)
            {
                _logService.Kpi("Navigate Settings");
            }
        }

        /// <summary>
        /// Makes the chosen page page one and closes the pagination menu.
        /// </summary>
        private void ChangePage(IPage page)
        {
            PaginationService.UpdatePageOne(page);
            PaginationOpen = false;
        }

        private void CloseDnd()
        {
            IsDndMenuOpen = false;
        }

        /// <summary>
        /// Does nothing while intercom DND is on; ToggleSipDyanamicIntercomAutoAnswer follows the
        /// same rule.
        /// </summary>
        private async Task SetDynamicIntercomReceiveCallMode()
        {
            if (!IntercomService.IsDnd)
            {
                await IntercomService.OnSetDynamicIntercomReceiveCallState();
            }
        }

        private async Task ToggleSipDyanamicIntercomAutoAnswer()
        {
            if (!IntercomService.IsDnd)
            {
                await IntercomService.OnToggleSipDynamicIntercomAutoAnswer();
            }
        }

        /// <summary>
        /// Forwards a recording-on-demand update to the button that supports it, matched
        /// case-insensitively. An update for a ref with no such button is ignored.
        /// </summary>
        private void OnRecordingOnDemandUpdated(object sender, SocketObject e)
        {
            (ButtonStore.Buttons.OfType<IRecordingOnDemandAwareButton>().FirstOrDefault(b => string.Equals(b.C9RefNum, e.SoName, StringComparison.InvariantCultureIgnoreCase)))
                                                                        ?.RecordingOnDemandChanged(e);
        }

        #endregion
    }

   
}
// namespace QuabeVia.Components.DialBoard
