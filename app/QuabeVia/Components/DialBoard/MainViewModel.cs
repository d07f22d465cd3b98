using C9CallTypes.AudioBroadcast.Contracts;
using C9CallTypes.CloudDialTone;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Group.Connection;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Hoot;
using C9CallTypes.Intercom.Connection;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Services;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CallTypes.RingDown;
using C9CallTypes.RingDown.Connection;
using C9CallTypes.ShoutDown;
using C9CallTypes.ShoutDown.Contracts;
using C9CallTypes.TvAudio;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9ButtonBoard.Wpf.Settings;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Wpf;
using C9Logging.Contracts;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Community;
using DrameNix.Common.Components;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.NPS;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.ProductType;
using DrameNix.Common.RemoteControl;
using DrameNix.Common.Services;
using DrameNix.Common.Wpf.Components;
using DrameNix.Common.Wpf.Services;
using DrameNix.Contracts.Pagination;
using DrameNix.Contracts.SoParsing;
using C9StateMachine;
using QuabeVia.Components.Authentication;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.LoginServices.LogoffSteps;
using QuabeVia.Components.CallHistory;
using QuabeVia.Components.CloudSFU;
using QuabeVia.Components.Community;
using QuabeVia.Components.DialBoard.Button;
using IDynamicIntercomService = C9CallTypes.Intercom.Contracts.Services.IDynamicIntercomService;
using QuabeVia.Components.DialBoard.SoParsing;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.FeatureAnnouncement;
using QuabeVia.Components.GlobalSearch;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Settings;
using QuabeVia.Components.Settings.Notifications;
using QuabeVia.Components.Settings.CloudHub;
using QuabeVia.Components.Transcription;
using QuabeVia.Components.VoiceRecording;
using QuabeVia.Events;
using C9UsbLibrary.Universal;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using SettingsMode = QuabeVia.Components.Settings.SettingsViewModel.SettingsMode;

namespace QuabeVia.Components.DialBoard
{
    public class MainViewModel : BindableBase, IMainViewModel, IDisposable, ICloseableMainView, IClosable, IMasterVolumeController
    {
        private readonly ILogService _logService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IAudioControl _audioControl;
        private readonly IApplicationSizeService _applicationSizeService;
        private ICallHistoryService _callHistoryService;
        private readonly INpsService _npsService;
        private readonly ITraderDialPadService _traderDialPadService;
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
        /// Lazy&lt;T&gt; defers creating the login manager until ShutDown first reads Value.
        /// </summary>
        private Lazy<ILoginManager> _loginManager;
        private readonly IWarningToneService _warningToneService;
        private readonly IConcurrentActionPriorityQueue _concurrentActionPriorityQueue;
        private readonly IPrivacyService _privacyService;
        private bool _enterpriseVisibility;
        private int _handsetMicLevel;
        private int _handsetMicLevelR;
        /// <summary>
        /// Set on the background thread by OnLoginCompleted and cleared by the logoff worker.
        /// OnUsbChanged reads it on the UI thread and ignores USB changes while it is false.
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
        /// Stamped by the IsMasterVolumeOpen setter when the popup closes, not when it opens.
        /// ToggleMasterVolumeCommand compares against it to enforce the reopen window.
        /// </summary>
        private DateTime _masterVolumeLastOpenTime;

        /// <summary>
        /// Stamped by the IsDndMenuOpen setter on close. ToggleDndCommand uses it the same way as
        /// the master volume timestamp.
        /// </summary>
        private DateTime _dndMenuLastOpenTime;

        private bool _nonInstantVoice;

        private readonly IVdiModeService _vdiModeService;

        private readonly IFeatureAnnouncementService _featureAnnouncementService;

        /// <summary>
        /// Backing field for IsGlobalSearchOpen. ToggleSearch sets it to true only for the length
        /// of one dialog request and then resets it.
        /// </summary>
        private bool _isGlobalSearchOpen;
        private IDialogService _dialogService;

        public ILoginDataManager LoginDataManager { get; }

        /// <summary>
        /// Stores every dependency, hooks gateway, meter, call history and preference events,
        /// subscribes to aggregator events and builds all commands. Nothing here depends on login;
        /// user-specific setup waits for LoginCompleted.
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
            ICallHistoryService callHistoryService,
            IApplicationSizeService applicationSizeService,
            IPaginationService paginationService,
            IPbxManager pbxManager,
            INotificationViewModel notificationViewModel,
            INpsService npsService,
            INpsViewModel npsViewModel,
            ITraderDialPadService traderDialPadService,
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
            IDialogService dialogService,
            IGroupStore groupStore,
            ITraderProductTypeService traderProductTypeService,
            Lazy<ILoginManager> loginManager)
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
            // Each unseen-history change recomputes the badge through OnRefreshMissedCalls, which
            // also copies the count to HistoryViewModel.
            _callHistoryService.RefreshUnseenCallHistoryEvent += OnRefreshMissedCalls;
            _gatewayService = gatewayService;
            _taskFactory = taskFactory;
            // Socket object updates from the gateway enter the routing in OnSoUpdated.
            // FakeSoUpdated replays a trimmed copy of the last real update through the same path.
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
            _concurrentActionPriorityQueue = concurrentActionQueueFactory.GetOrCreate();
            _concurrentActionPriorityQueue.Start();
            _privacyService = privacyService;
            PaginationService = paginationService;
            PbxManager = pbxManager;
            CommunityViewModel = communityViewModel;
            SettingsViewModel = settingsViewModel;
            HistoryViewModel = historyViewModel;
            ApplicationSizeService = applicationSizeService;
            _applicationSizeService = applicationSizeService;
            IntercomService = intercomService;
            SoftLoginService = softLoginService;
            ButtonPadViewModel = buttonPadViewModel;
            // Assigned directly rather than through ChangeSelectedViewModel, so the initial button
            // pad receives no OnLoaded call and no unload check runs against the previous null
            // selection.
            SelectedViewModel = buttonPadViewModel;
            OutlookService = outlookService;
            BroadcastService = broadcastService;
            _dispatcherProvider = dispatcherProvider;
            AudioDeviceManager = audioDeviceManager;
            _warningToneService = warningToneService;
            DeviceExclusivityService = deviceExclusivityService;
            DynamicIntercomUserService = dynamicIntercomUserService;
            ButtonStore = buttonStore;
            GroupStore = groupStore;
            TraderProductTypeService = traderProductTypeService;
            _loginManager = loginManager;
            PaginationLayoutEditService = paginationLayoutEditService;
            LoginDataManager = loginDataManager;
            _functionService = functionService;
            _functionKeyService = functionKeyService;
            _uiClickModeService = uiClickModeService;
            _vdiModeService = vdiModeService;
            _featureAnnouncementService = featureAnnouncementService;
            _dialogService = dialogService;

            _rxTxActivityIndicatorService = rxTxActivityIndicatorService;
            _userInfoCacheService = userInfoCacheService;
            // The four meter events feed the bound level properties. They only start flowing after
            // OnLoginCompleted calls Start on the indicator service.
            _rxTxActivityIndicatorService.HandsetMicLevelChanged += OnHandsetMicLevelChanged;
            _rxTxActivityIndicatorService.HandsetMicLevelChangedR += OnHandsetMicLevelChangedR;
            _rxTxActivityIndicatorService.SpeakerMicLevelChanged += OnSpeakerMicLevelChanged;
            _rxTxActivityIndicatorService.SpeakerInputLevelChanged += OnHandsetLevelChanged;
            // A gateway exception silences every button's notification sound and ringdown ringback
            // tone; see OnGatewayServiceException.
            _gatewayService.Exception += OnGatewayServiceException;

            // The function service raises this without a source, so the parameterless overload
            // reports it as a function key press.
            _functionService.ToggleGlobalSearch += ToggleSearch;

            _applicationSettingsCacheService = applicationSettingsCacheService;
            _sfuService = sfuService;

            // Login completion is handled on a background thread, while button and USB events come
            // on the UI thread.
            EventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLoginCompleted, ThreadOption.BackgroundThread);
            EventAggregator.GetEvent<ButtonCreated>().Subscribe(OnButtonCreated, ThreadOption.UIThread);
            EventAggregator.GetEvent<ButtonDeleted>().Subscribe(OnButtonDeleted, ThreadOption.UIThread);
            EventAggregator.GetEvent<ButtonMoved>().Subscribe(OnButtonMoved, ThreadOption.UIThread);
            EventAggregator.GetEvent<ButtonLabelChanged>().Subscribe(OnButtonLabelChanged, ThreadOption.UIThread);
            EventAggregator.GetEvent<PushToTalk>().Subscribe(OnPushToTalk, ThreadOption.UIThread);
            EventAggregator.GetEvent<NewConnectionEvent>().Subscribe(OnNewConnection, ThreadOption.UIThread);
            // Unlike the other button events, hardware button board signals arrive on a background
            // thread. OnButtonBoardSignal therefore reaches button view models off the UI thread.
            EventAggregator.GetEvent<ButtonBoardSignal>().Subscribe(OnButtonBoardSignal, ThreadOption.BackgroundThread);
            // The GlobalRelease payload is discarded, so aggregator-driven releases always pass
            // fromBB as false.
            EventAggregator.GetEvent<GlobalRelease>().Subscribe(_ => OnGlobalRelease(), ThreadOption.UIThread);
            EventAggregator.GetEvent<UsbDeviceChanged>().Subscribe(OnUsbChanged, ThreadOption.UIThread);

            MasterVolumeMuteCommand = new DelegateCommand(() => { MasterVolumeMute(); });
            GlobalDisconnectCommand = new DelegateCommand(() => { OnGlobalRelease(); });
            // Home always returns to the button pad. Community, Settings and History toggle, going
            // back to the button pad when their view is already selected.
            HomeCommand = new DelegateCommand(() => { ChangeSelectedViewModel(ButtonPadViewModel); });
            CommunityCommand = new DelegateCommand(() => { ToggleSelectedViewModel(CommunityViewModel); });
            SettingsCommand = new DelegateCommand(() => { ToggleSelectedViewModel(SettingsViewModel); });
            HistoryCommand = new DelegateCommand(() => { ToggleSelectedViewModel(HistoryViewModel); });
            CloseViewCommand = new DelegateCommand(() => { ChangeSelectedViewModel(ButtonPadViewModel); });
            // The settings pages close through the main view's CloseCommand.
            CloseCommand = CloseViewCommand;
            // A null source matches no case in ToggleSearch, so it only acts if IsGlobalSearchOpen
            // is already true.
            ToggleSearchCommand = new DelegateCommand<GlobalSearchOpenSource?>(ToggleSearch);
            ToggleMasterVolumeCommand = new DelegateCommand(() =>
            {
                // The 300 ms window stops the button click that closed the popup from reopening
                // it.
                if (!IsMasterVolumeOpen && DateTime.Now - _masterVolumeLastOpenTime > TimeSpan.FromMilliseconds(300))
                {
                    IsMasterVolumeOpen = true;
                }
                else
                {
                    // Reached when the popup is open, and also when it closed less than 300 ms
                    // ago. For example, closed at 12.000 s and clicked at 12.200 s: the value is
                    // already false, so SetProperty reports no change and the close timestamp is
                    // not refreshed.
                    IsMasterVolumeOpen = false;
                }

                // Either way, any Settings, History or Community page closes.
                CloseViewCommand.Execute(null);
            });
            // Same open and close scheme as the master volume popup, with its own timestamp. It
            // also closes any open community, settings or history page.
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
            // The can-execute predicate disables navigation to blank pages.
            GoToPage = new DelegateCommand<IPage>(ChangePage, page => !page.IsBlank);
            ToggleDndEnabledCommand = new DelegateCommand(async () => { await DndService.ToggleGlobalDnd(); });
            // The method group binds to the DndService instance present at construction, whereas
            // the two async DND commands read the property each time they run.
            TogglePbxDndCommand = new DelegateCommand(DndService.TogglePbxDnd);
            ToggleIntercomDndCommand = new DelegateCommand(async () => { await DndService.ToggleIntercomDnd(); });
            // Both commands go through methods that do nothing while the intercom service reports
            // DND.
            SetDynamicIntercomReceiveCallCommand = new DelegateCommand(async () => { await SetDynamicIntercomReceiveCallMode(); });
            ToggleSipDynamicIcmAutoAnswer = new DelegateCommand(async () => { await ToggleSipDyanamicIntercomAutoAnswer(); });
            HistoryToContactCommand = new DelegateCommand<ICallHistoryEntry>(OnHistoryToPbxContact);

            // Closing the history page goes back to the button pad through the shared close
            // command.
            HistoryViewModel.CloseCommand = CloseViewCommand;

            // Meters start at zero; real values arrive only after the indicator service is started
            // at login.
            SpeakerMicLevel = 0;
            HandsetMicLevel = 0;
            HandsetMicLevelR = 0;
            // Device preselection changes in the audio manager are forwarded to the button board
            // service.
            AudioDeviceManager.OnPreselectedDeviceChanged(x => _buttonBoardService.PreselectionChanged(x));

            // The button store asks this view model to turn released calls into gateway
            // operations; Dispose removes this handler.
            ButtonStore.OnReleaseCall += ButtonStoreOnOnReleaseCall;
            // Both preference caches end in RefreshButtonBoard, which syncs the button board for
            // persisted or in-memory saves.
            _userPreferenceCacheService.UserPreferenceSaved += UserPreferenceCacheServiceOnUserPreferenceSaved;
            _buttonBoardPreferenceCacheService.ButtonBoardPreferenceSaved += ButtonBoardPreferenceSaved;

            TranscriptionService = transcriptionService;
        }

        private void ToggleSearch()
        {
            ToggleSearch(GlobalSearchOpenSource.FunctionKey);
        }

        /// <summary>
        /// Does nothing unless the current product type displays global search. Otherwise it logs
        /// the source and opens the search dialog when the flag ends up true.
        /// </summary>
        private void ToggleSearch(GlobalSearchOpenSource? openSource)
        {
            if (!TraderProductTypeService.CurrentProductType.ShouldDisplayGlobalSearch)
            {
                return;
            }

            switch (openSource)
            {
                // Keyboard and function key requests only set the flag when it is false. If it is
                // already true they skip the log but still reach the dialog block below. A search
                // icon request only logs, so it opens the dialog only if the flag was already set.
                case GlobalSearchOpenSource.KeyboardShortcut when !IsGlobalSearchOpen:
                    _logService.Kpi("Global Search Opened via Keyboard Shortcut.");
                    IsGlobalSearchOpen = true;
                    break;
                case GlobalSearchOpenSource.FunctionKey when !IsGlobalSearchOpen:
                    _logService.Kpi("Global Search Opened via Function Key.");
                    IsGlobalSearchOpen = true;
                    break;
                case GlobalSearchOpenSource.SearchIcon:
                    _logService.Kpi("Global Search Opened via Search Icon.");
                    break;
            }

            // Closes any selected page and the dial pad first, then requests the dialog. Resetting
            // the flag afterwards lets the next keyboard or function key request pass its "not
            // open" guard again.
            if (IsGlobalSearchOpen)
            {
                CloseViewCommand.Execute(null);
                ButtonStore.CloseDialPadCommand.Execute(null);
                _dialogService.ShowDialogView(typeof(IGlobalSearchView), typeof(IGlobalSearchViewModel));
                IsGlobalSearchOpen = false;
            }
        }

        public bool IsGlobalSearchOpen
        {
            get => _isGlobalSearchOpen;
            set
            {
                // The trader window is focused only on a false-to-true change, not when true is
                // set again.
                if (SetProperty(ref _isGlobalSearchOpen, value)
                    && value)
                {
                    _applicationSizeService.FocusTrader();
                }
            }
        }

        public IRecordingStatusService RecordingStatusService { get; }

        public IDndService DndService { get; set; }

        /// <summary>
        /// Opens the community view and starts adding a contact, with the history entry's preferred
        /// number filled in as a business phone set as the preferred type.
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

        public IOutlookService OutlookService { get; }

        /// <summary>
        /// Finds the button whose C9RefNum equals the fake update's Vcname and takes its last real
        /// socket object. It removes the session with the matching Pid and replays the object
        /// through OnSoUpdated. With no stored object or no matching Pid, nothing happens.
        /// </summary>
        private void GatewayServiceOnFakeSoUpdated(object sender, FakeSoObject fakeSoObject)
        {
            var fakeSocketObject = ((ButtonViewModel)ButtonStore.Buttons.FirstOrDefault(b => b.C9RefNum == fakeSoObject.Vcname))?.LastReceivedSo;
            var session = fakeSocketObject?.Sessions.FirstOrDefault(s => s.Pid == fakeSoObject.Pid);
            if (session != null)
            {
                // Sessions is replaced on the stored object itself, so the button's LastReceivedSo
                // loses that session even before the replay is handled.
                fakeSocketObject.Sessions = fakeSocketObject.Sessions.Except(new List<Session> { session }).ToArray();
                OnSoUpdated(sender, new SoUpdatedEventArgs { SocketObject = fakeSocketObject });
            }
        }

        /// <summary>
        /// The C9RefNum match ignores case; a reference with no matching button is ignored.
        /// </summary>
        private void GatewayServiceOnAudioConnected(string c9RefNum)
        {
            var button = ButtonStore.Buttons.FirstOrDefault(b => string.Equals(c9RefNum, b.C9RefNum, StringComparison.InvariantCultureIgnoreCase));
            
            button?.AudioConnected();
        }

        public IEventAggregator EventAggregator { get; }

        public ICommand HistoryToContactCommand { get; }

        public ICommand CloseViewCommand { get; }

        public DelegateCommand RingdownPrivacyChangedCommand { get; }

        public IButtonStore ButtonStore { get; }

        public IGroupStore GroupStore { get; }

        public IBroadcastService BroadcastService { get; }

        public IAudioDeviceManager AudioDeviceManager { get; }

        public IIntercomService IntercomService { get; }

        public IPbxManager PbxManager { get; }
        
        public ITranscriptionService TranscriptionService { get; }

        public IDeviceExclusivityService DeviceExclusivityService { get; }
        
        public IDynamicIntercomUserService DynamicIntercomUserService { get; }

        public IDynamicIntercomService DynamicIntercomService { get; }

        public ITraderProductTypeService TraderProductTypeService { get; }

        public ISoftLoginService SoftLoginService { get; }

        public IButtonPadViewModel ButtonPadViewModel { get; }
        
        public ICallHistoryViewModel HistoryViewModel { get; }

        public IApplicationSizeService ApplicationSizeService { get; }

        public ISettingsViewModel SettingsViewModel { get; }

        public ICommunityViewModel CommunityViewModel { get; }

        /// <summary>
        /// Changes normally go through ChangeSelectedViewModel, which handles the unload and load
        /// calls around this setter.
        /// </summary>
        public ISelectableViewModel SelectedViewModel
        {
            get => _selectedViewModel;
            private set
            {
                if (SetProperty(ref _selectedViewModel, value))
                {
                    // Any change away from the button pad cancels the cloud hub's volume adjust
                    // mode.
                    if (value is not QuabeVia.Components.DialBoard.ButtonPadViewModel)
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
        public bool IsDndMenuOpen
        {
            get => _dndMenuOpen;
            set
            {
                // Only a true-to-false change stamps the close time used by ToggleDndCommand.
                if (SetProperty(ref _dndMenuOpen, value) && !value)
                {
                    _dndMenuLastOpenTime = DateTime.Now;
                }
            }
        }

        public bool PaginationOpen
        {
            get => _paginationOpen;
            set
            {
                // The change result is ignored, so every set to true logs the navigation KPI and
                // closes the trader dial pad, even when pagination was already open.
                SetProperty(ref _paginationOpen, value);
                if (value)
                {
                    _logService.Kpi("Navigate Go-To Page");
                    _traderDialPadService.Close();
                }
            }
        }

        public bool IsMasterVolumeOpen
        {
            get => _isMasterVolumeOpen;
            set
            {
                // Only a true-to-false change stamps the time, which starts the 300 ms reopen
                // window.
                if (SetProperty(ref _isMasterVolumeOpen, value) && !value)
                {
                    _masterVolumeLastOpenTime = DateTime.Now;
                }
            }
        }

        public int PreviousMasterVolume { get; set; }

        public int MasterVolume
        {
            get => _masterVolume;
            set
            {
                // Values outside 0 to 100 are dropped silently; for example, 101 leaves the volume
                // and the mute state untouched.
                if (value < 0 || value > 100)
                {
                    return;
                }

                // Mute is set before the stored value changes, so SetHardwareMasterVolume sees the
                // new flag. A value of 0 mutes and anything from 1 upward unmutes.
                IsMasterMuted = value < 1;
                // Cloud hub, button board and hardware are updated only on a real change; setting
                // 50 twice pushes once.
                if (SetProperty(ref _masterVolume, value))
                {
                    _cloudHubService.SetMasterVolume(value);
                    _buttonBoardService.SetMasterVolume(value);
                    SetHardwareMasterVolume(value, IsMasterMuted);
                }
            }
        }

        /// <summary>
        /// Converts the 0 to 100 master value to the 0 to 255 engine scale. Separate handset
        /// outputs are pinned at full level so only the speaker follows the master volume. The
        /// value is then saved to application settings.
        /// </summary>
        public void SetHardwareMasterVolume(int value, bool muted)
        {
            var selectedAudioProfile = AudioDeviceManager.AudioProfileService.AudioProfileStore.SelectedAudioProfile;
            var cloudhubLog = AudioHelper.CloudhubMasterVolumeLin2Log(value);
            // Integer math truncates: 50 gives 50*255/100 = 127, and 100 gives 255. The cloud hub
            // value goes through the same scaling after its linear-to-log conversion.
            var systemVolume = value * 255 / 100;
            var input = cloudhubLog * 255 / 100;

            // When a handset output is a different device from the speaker output, it is set to
            // 255 so that master volume changes leave handset audio alone.
            if (selectedAudioProfile.SpeakerOutputDeviceGuid != selectedAudioProfile.HandsetOutputDeviceGuid)
            {
                _audioControl.SetSpeakerVolume(WebRtcEngineDevice.Handset, 255, false);
            }

            if (selectedAudioProfile.SpeakerOutputDeviceGuid != selectedAudioProfile.HandsetRightOutputDeviceGuid)
            {
                _audioControl.SetSpeakerVolume(WebRtcEngineDevice.HandsetRight, 255, false);
            }

            // Profiles that the helper classes as cloud hub internal also get a speaker call with
            // the log-converted level and the true flag. The call with the linear level and false
            // follows in every case.
            if (AudioHelper.IsCloudHubInternal(selectedAudioProfile))
            {
                _audioControl.SetSpeakerVolume(WebRtcEngineDevice.Speaker, muted ? 0 : input, true);
            }

            _audioControl.SetSpeakerVolume(WebRtcEngineDevice.Speaker, muted ? 0 : systemVolume, false);

            // Persisting here means each hardware update, including those from MasterVolumeMute
            // and InitializeMasterVolume, rewrites the stored master volume.
            _applicationSettingsCacheService.AudioSettings.MasterVolume = value;
            _applicationSettingsCacheService.Save();
        }

        public bool IsMasterMuted
        {
            get => _isMasterMuted;
            set
            {
                // Keeps the MasterMute function key light in step with the mute flag, only on an
                // actual change.
                if (SetProperty(ref _isMasterMuted, value))
                {
                    _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.MasterMute, value ? FunctionState.On : FunctionState.Off);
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

        public ICommand MasterVolumeMuteCommand { get; set; }

        public ICommand GlobalDisconnectCommand { get; set; }

        /// <summary>
        /// Translates the release and hold sets of a connection result into gateway calls, one
        /// block per call type.
        /// </summary>
        private void ButtonStoreOnOnReleaseCall(IConnectionResult result, bool globalRelease = false, bool isShutDOwn = false)
        {
            // Shoutdowns are grouped by the target derived from each item's selected device and
            // the incoming call device, so there is one disconnect call per target. For example,
            // three shoutdowns where two share a target give two ShoutdownConnect calls.
            foreach (var group in result.ToRelease.SelectMany(x => x.Match(CallType.ShoutDown)).Select(x => (IButtonDialPadItem)x.Underlying).GroupBy(x => x.AudioDeviceSelected.ToAudioDeviceTarget(AudioDeviceManager.IncomingCallDevice)))
            {
                _gatewayService.ShoutdownConnect(group.Select(x => x.C9RefNum).ToArray(), false, group.Key);
            }

            // All hoots are disconnected in one call on the incoming hoot device; the call is
            // skipped when there are none.
            var hootsToRelease = result.ToReleaseId(CallType.Hoot);
            if(hootsToRelease.Any())
            {
                _gatewayService.HootConnect(hootsToRelease, false, AudioDeviceManager.IncomingHootDevice);
            }

            // Ringdowns and audio broadcasts are disconnected one channel at a time with the same
            // true flag.
            foreach (var ringDownToRelease in result.ToReleaseId(CallType.RingDown))
            {
                _gatewayService.DisconnectFromChannel(ringDownToRelease, true);
            }

            foreach (var broadcastToRelease in result.ToReleaseId(CallType.AudioBroadcast))
            {
                _gatewayService.DisconnectFromChannel(broadcastToRelease, true);
            }

            // An intercom with a matching intercom button disconnects through the gateway queue. A
            // SIP dynamic intercom whose target speed dial is dynamic is unlinked instead of
            // disconnected.
            foreach (var intercomToRelease in result.ToRelease.OfType<IntercomConnection>())
            {
                var translatingButton = ButtonStore.Buttons.FirstOrDefault(b => b.C9RefNum == intercomToRelease.Id);
                if (translatingButton is IIntercomViewModelBase viewModel)
                {
                    _gatewayService.RunOnGatewayQueue(gateway => gateway.DisconnectFromChannel(viewModel.C9RefNum, false));
                }
                else if (intercomToRelease.Underlying is SipIntercomCallInfo intercomCall &&
                         intercomCall.TargetSpeedDial is ISipDynamicIntercomSpeedDialModel dynamicIntercomSpeedDial)
                {
                    dynamicIntercomSpeedDial.UnLink();
                }
            }

            // Ringdowns to hold are reconnected in Hold mode, keeping the button's current privacy
            // setting and the connection's device.
            foreach (var ringDownToHold in result.ToHold.OfType<RingDownConnection>())
            {
                _gatewayService.RingdownConnect(ringDownToHold.Id, true, ((RingDownViewModel)ringDownToHold.Underlying).Privacy, HoldTypeEnum.Hold, ringDownToHold.Device);
            }

            // Group broadcasts are released by switching off their group push-to-talk.
            foreach (var groupToRelease in result.ToRelease.SelectMany(x => x.Match(CallType.GroupBroadcast)).OfType<GroupConnection>().ToArray())
            {
                ((IGroupDialPadItem)groupToRelease.Underlying).UpdateGroupPushToTalk(false, (AudioDeviceTarget)(-1));
            }
        }

        /// <summary>
        /// Detaches the button store release handler added in the constructor.
        /// </summary>
        public void Dispose()
        {
            ButtonStore.OnReleaseCall -= ButtonStoreOnOnReleaseCall;
        }

        /// <summary>
        /// Sets the stored value through the MasterVolume setter. Right after construction the
        /// backing value is 0, so a stored 0 sets the mute flag but pushes nothing to the hardware,
        /// while a stored 70 pushes 70 everywhere and re-saves it.
        /// </summary>
        private void InitializeMasterVolume()
        {
            if (_audioControl == null)
            {
                return;
            }

            MasterVolume = _applicationSettingsCacheService.AudioSettings.MasterVolume;
        }

        /// <summary>
        /// Runs on the dispatcher after login. It applies speaker panning, shows or hides the
        /// notifications settings page per product type, restores master volume and decides whether
        /// dynamic intercom is enabled.
        /// </summary>
        private void Initialize()
        {
            SetDefaultPositionAudio();
            var m = SettingsViewModel.SettingsViewModels.FirstOrDefault(v => v is INotificationsViewModel);
            if (m != null)
            {
                m.Visible = TraderProductTypeService.CurrentProductType.AllowModifyNotifications;
            }
            InitializeMasterVolume();
            // Needs both product-level intercom permission and the user's read-only dynamic
            // intercom setting.
            DynamicIntercomEnabled = TraderProductTypeService.CurrentProductType.AllowIntercom && _userInfoCacheService.Value.ReadOnlySettings.DynamicIntercomEnabled;
        }

        /// <summary>
        /// ConditionalAttribute removes calls to this method from builds without the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        private void LogButtonBoardPressed(int buttonNumber, bool isKeyDown)
        {
            _logService.Info($"ButtonBoard pressed.  buttonNumber: {buttonNumber}, isKeyDown: {isKeyDown}");
        }

        /// <summary>
        /// The three audio device handlers republish gateway device events on the event aggregator
        /// for other components.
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
        /// Maps the hardware board index to a C9RefNum and sends a press, never a release, to a
        /// button that accepts hardware presses. An empty mapping or a non-matching button is
        /// ignored.
        /// </summary>
        private void OnButtonBoardSignal(int boardNumber)
        {
            var id = _buttonBoardService.MappingService.GetIdByIndex(boardNumber);
            var buttonViewModel = (!string.IsNullOrEmpty(id) ? ButtonStore.Buttons.FirstOrDefault(x => string.Equals(x.C9RefNum, id)) : null) as IHardwareButtonPressAware;

            buttonViewModel?.HardwarePress(true, HardwareType.ButtonBoard);
        }

        /// <summary>
        /// Creates and sets up the view model, places it in the layout if asked, enables SFU where
        /// it applies, and initializes its gateway state unless recordings are pending.
        /// </summary>
        private void OnButtonCreated(CreatedButton createdButton)
        {
            // Global mute applies only when the user preference is on and the button is not
            // excluded from it.
            var globalMute = !createdButton.Button.GlobalMuteExcluded && _userPreferenceCacheService.General.GlobalMute;

            var buttonNewPage = _buttonFactory.CreateAndSetupButton(createdButton.Button);
            // Intercom buttons with a type other than None, and failed creations, stop here. They
            // are not added to pagination or initialized by this handler.
            if (buttonNewPage is null or IIntercomViewModelBase { IntercomType: not IntercomType.None })
            {
                return;
            }

            if (createdButton.AddToLayout)
            {
                PaginationService.AddItem(buttonNewPage, createdButton.Page);
            }

            // The audible-warning flag follows the audio-history preference for "sPK" or "iCM"
            // VcType values and is false for any other type.
            var enableBroadcastAudibleWarning =
                createdButton.Button.VcType.Equals("sPK") ? _userPreferenceCacheService.General.AudioHistoryEnableShoutdowns :
                createdButton.Button.VcType.Equals("iCM") ? _userPreferenceCacheService.General.AudioHistoryEnableIntercoms : false;

            // SFU is enabled for buttons with Sfu == 1 when the user preference is explicitly
            // true, or regardless of it for "tv" and "hoot" types.
            if (createdButton.Button.Sfu == 1 && _userPreferenceCacheService.General.SfuEnabled != null && _userPreferenceCacheService.General.SfuEnabled.Value ||
                createdButton.Button.Sfu == 1 && (createdButton.Button.VcType.Equals("tv") || createdButton.Button.VcType.Equals("hoot")))
            {
                _sfuService.SetEnabledSfuButtons(new[] { createdButton.Button.C9RefNum });
            }
            // With pending recordings, the button stays in the layout but is not initialized with
            // the gateway or announced to the button board.
            if (!RecordingStatusService.HasPendingRecordings)
            {
                buttonNewPage?.InitializeGateway(globalMute, _privacyService.IsPrivacyDefaultOn, enableBroadcastAudibleWarning);
                _buttonBoardService.ButtonCreated(buttonNewPage);
            }
        }

        /// <summary>
        /// Looks up the button ignoring case. It removes it from pagination, clears its warning
        /// tone session with an empty session list and removes it from the cloud hub. The button
        /// store itself is not changed here.
        /// </summary>
        private void OnButtonDeleted(string c9RefNum)
        {
            var buttonViewModel = ButtonStore.Buttons.FirstOrDefault(x => string.Equals(x.C9RefNum, c9RefNum, StringComparison.InvariantCultureIgnoreCase));
            if (buttonViewModel == null)
            {
                _logService.Warn("Unable to find deleted button : " + c9RefNum);
                return;
            }

            PaginationService.RemoveButton(c9RefNum);

            _warningToneService.UpdateSession(buttonViewModel.C9RefNum, false, false, (AudioDeviceTarget)(-1), new List<Session>(), false);
            _cloudHubService.RemoveButton(buttonViewModel);
        }

        /// <summary>
        /// Matches C9RefNum exactly and case-sensitively, then pushes the new label to the button
        /// board.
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
        /// Refreshing the default collection view re-applies sorting and filtering to the buttons.
        /// Panning is then recomputed from the user's button array.
        /// </summary>
        private void OnButtonMoved(int buttonId)
        {
            CollectionViewSource.GetDefaultView(ButtonStore.Buttons).Refresh();
            SetDefaultPositionAudio();
        }

        /// <summary>
        /// The exception text is ignored; every button's notification and any ringdown ringback are
        /// stopped.
        /// </summary>
        private void OnGatewayServiceException(string obj)
        {
            foreach (var button in ButtonStore.Buttons)
            {
                _soundPlayer.StopNotification(button.C9RefNum);
                (button as RingDownViewModel)?.StopRingbackTone();
            }
        }

        public ICommand ToggleMasterVolumeCommand { get; }

        public ICommand ToggleDndCommand { get; }

        /// <summary>
        /// Closes the bottom-right flyout and resets the click mode before asking the button store
        /// to release everything. fromBB is passed on unchanged.
        /// </summary>
        public void OnGlobalRelease(bool fromBB = false)
        {
            EventAggregator.GetEvent<CloseFlyout>().Publish(FlyoutLocation.BottomRight);
            _uiClickModeService.ChangeMode(UIClickMode.Normal);
            ButtonStore.GlobalRelease(fromBB);
            _logService.Kpi("Global Release");
        }

        /// <summary>
        /// Toggles mute while remembering the level. For example, at 65 muting stores 65 and sets
        /// 0, and unmuting restores 65. If the remembered level is 0, unmuting uses 80 instead.
        /// </summary>
        public void MasterVolumeMute()
        {
            if (IsMasterMuted == true)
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
            }
            else
            {
                PreviousMasterVolume = MasterVolume;
                MasterVolume = 0;
            }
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
        /// Runs on a background thread, per its subscription. Button-bound and UI work is
        /// marshalled to the dispatcher, while service start-up runs inline.
        /// </summary>
        private void OnLoginCompleted(UserInfo a)
        {
            _isLoginCompleted = true;
            DndService.OnLoginCompleted();
            _rxTxActivityIndicatorService.Start();
            // BeginInvoke queues Initialize, so this handler continues with NPS and feature
            // announcements before Initialize runs.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(Initialize));
            if (_npsService.DisplayNps())
            {
                NpsViewModel.Initialize();
            }

            _featureAnnouncementService.Init();
            if (_featureAnnouncementService.DisplayFeatureAnnouncement &&
                TraderProductTypeService.CurrentProductType.AllowNewFeatureTour)
            {
                // The feature tour opens only when the service flags it and the product type
                // allows it, and it is published from the UI thread.
                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => EventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(FeatureAnnouncementView))));
            }
        }

        /// <summary>
        /// Returns the completion source instead of a Task; callers await its Task, which completes
        /// once buttons are disposed and stores are cleared.
        /// </summary>
        public async Task<TaskCompletionSource<object>> OnLogOff()
        {
            _logService.Info("MainViewModel: OnLogoff started.");

            // Change to home view BEFORE deleting buttons so those removed from de-configuration don't need to be removed from pagination service
            ChangeSelectedViewModel(ButtonPadViewModel);

            // RunContinuationsAsynchronously keeps awaiting code from running inline inside
            // SetResult on the worker thread.
            var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The worker is started and not awaited, so this method returns the pending source at
            // once.
            _taskFactory.StartNew(async () =>
            {
                _rxTxActivityIndicatorService.Stop();
                // Blocks the worker thread for three seconds after meters stop and before any
                // button is disposed.
                Thread.Sleep(3000);

                // Buttons are iterated on the gateway queue. Each logoff-aware button gets
                // OnLogOff before Dispose, so it can act while still intact.
                await _gatewayService.RunOnGatewayQueueAsync(eg =>
                {
                    // All this happens on the gateway queue
                    foreach (var button in ButtonStore.Buttons)
                    {
                        _logService.Info($"MainViewModel: Dispose started. Button: {button.C9RefNum}");

                        if (button is ILogOffActivityAwareButton logoffAwareButton)
                        {
                            _logService.Info($"MainViewModel: OnLogoff started. Button: {button.C9RefNum}");
                            logoffAwareButton.OnLogOff();
                            _logService.Info($"MainViewModel: OnLogoff finished. Button: {button.C9RefNum}");
                        }

                        if (button is ShoutDownViewModel shoutDownViewModel)
                        {
                            // Shoutdown buttons are detached from the wave-file expiration event
                            // before being disposed.
                            _waveFileExpirationManager.WaveFileExpired -= shoutDownViewModel.OnWaveFileExpired;
                        }
                        button.Dispose();

                        _logService.Info($"MainViewModel: Dispose finished. Button: {button.C9RefNum}");
                    }
                });

                // Invoke waits for the UI thread to clear both stores, so completion below happens
                // only after the collections are empty.
                _dispatcherProvider.Dispatcher.Invoke(() =>
                {
                    // All the WPF binding related crap happens on the WPF thread               
                    ButtonStore.Clear();
                    GroupStore.Clear();
                    _logService.Info("MainViewModel: Button LogOff finished.");
                });

                // The flag is cleared before completion, so USB changes are ignored from here on.
                _isLoginCompleted = false;
                tcs.SetResult(null);

                _logService.Info("MainViewModel: OnLogoff finished.");

                // DND logoff runs after SetResult, so awaiting callers may resume before it
                // finishes.
                DndService.OnLogoff();
            });

            return tcs;
        }

        /// <summary>
        /// Copies the service's unseen count into both the shell badge and the history page.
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
        /// Handles diagnostic commands addressed by Vcname: push-to-talk buttons, dynamic intercom
        /// calls, call appearances and prefixed PBX extensions. Any exception is logged and
        /// swallowed.
        /// </summary>
        private void OnPushToTalk(PushToTalkPayload pushToTalk)
        {
            try
            {
                _logService.Info($"Processsing diag command : c9RefNum={pushToTalk.Vcname} ptt={pushToTalk.PushToTalk} device={pushToTalk.Device} dialDigits={pushToTalk.DialDigits}");

                // Shoutdown, broadcast, intercom and hoot references go to the matching button,
                // except dynamic intercom initiation.
                if (CallButtonTypes.GetCallType(pushToTalk.Vcname) == CallType.ShoutDown ||
                    CallButtonTypes.GetCallType(pushToTalk.Vcname) == CallType.AudioBroadcast ||
                    CallButtonTypes.GetCallType(pushToTalk.Vcname) == CallType.Intercom ||
                    CallButtonTypes.GetCallType(pushToTalk.Vcname) == CallType.Hoot)
                {
                    // Refreshes the dynamic intercom user list, searches it with DialDigits and
                    // calls the first match from the UI source. With no match nothing is called;
                    // both paths return without touching buttons.
                    if (CallButtonTypes.GetCallType(pushToTalk.Vcname) == CallType.Intercom && pushToTalk.Property == "DynamicP2PInitiate")
                    {
                        DynamicIntercomUserService.GetDynamicIntercomUsers();
                        var list = DynamicIntercomUserService.Search(pushToTalk.DialDigits).ToList();
                        if (list.Any())
                        {
                            DynamicIntercomUserService.OnGroupDynamicIntercomCall(new List<IDynamicIntercomUser> { list.OfType<IDynamicIntercomUser>().FirstOrDefault() }, InvokeSource.Ui, "");
                            return;
                        }

                        return;
                    }

                    var translatingButton = ButtonStore.Buttons.FirstOrDefault(x => x.C9RefNum.Equals(pushToTalk.Vcname, StringComparison.InvariantCultureIgnoreCase));
                    if (translatingButton == null)
                    {
                        return;
                    }

                    // A repeat command for a non-hoot button is dropped when both its push-to-talk
                    // state and device already match. For example, a talking button on device 2
                    // receiving ptt=true, device=2 is ignored. Hoot commands are always forwarded.
                    if (CallButtonTypes.GetCallType(pushToTalk.Vcname) != CallType.Hoot && translatingButton.PushToTalk == pushToTalk.PushToTalk)
                    {
                        if ((int)translatingButton.AudioDeviceType.ToString().ToAudioDeviceTarget() == Convert.ToInt32(pushToTalk.Device))
                        {
                            return;
                        }
                    }

                    ((IDiagnosticProcessorButtonPressAware)translatingButton).DiagnosticProcessorInvoke(pushToTalk.PushToTalk, (AudioDeviceTarget)Convert.ToInt32(pushToTalk.Device));
                }

                // Call appearances are found by C9RefNum across every extension, ignoring case;
                // without a match the command is logged and dropped.
                if (CallButtonTypes.GetCallType(pushToTalk.Vcname) == CallType.CloudDialTone)
                {
                    var button1 = _cdtManager.Extensions
                        .SelectMany(x => x.Appearances.Where(y => y.C9RefNum.Equals(pushToTalk.Vcname, StringComparison.InvariantCultureIgnoreCase)));

                    if (button1 == null || !button1.Any())
                    {
                        _logService.Error($"Error processsing diag command invalid appearence: c9RefNum={pushToTalk.Vcname} ptt={pushToTalk.PushToTalk} device={pushToTalk.Device} dialDigits={pushToTalk.DialDigits}");
                        return;
                    }

                    // A push-to-talk of true runs the action named by Property; false drops the
                    // line appearance whatever Property says.
                    if (pushToTalk.PushToTalk)
                    {
                        // An empty Property dials DialDigits when the extension exists and the
                        // appearance is neither AllBusy nor Active. With no digits it seizes the
                        // line appearance itself.
                        if (pushToTalk.Property == "")
                        {
                            if (pushToTalk.DialDigits != "")
                            {
                                if (button1.FirstOrDefault().ExtensionViewModel != null && button1.FirstOrDefault().State != CdtState.AllBusy && button1.FirstOrDefault().State != CdtState.Active)
                                {
                                    _cdtManager.InvokeNumber(button1.FirstOrDefault().ExtensionViewModel, pushToTalk.DialDigits, InvokeSource.DiagnosticProcessor, deviceTarget: (AudioDeviceTarget)Convert.ToInt32(pushToTalk.Device), preferredAppearance: pushToTalk.Vcname);
                                }
                            }
                            else
                            {
                                _cdtManager.InvokeLineAppearance(button1.FirstOrDefault(), InvokeSource.DiagnosticProcessor, CloudDialToneInvokeMode.None, audioDeviceTarget: (AudioDeviceTarget)Convert.ToInt32(pushToTalk.Device));
                            }
                        }

                        if (pushToTalk.Property == "HoldCall")
                        {
                            _cdtManager.HoldCall(button1.FirstOrDefault(), InvokeSource.DiagnosticProcessor);
                        }

                        if (pushToTalk.Property == "TransferHold")
                        {
                            _cdtManager.TransferHold(button1.FirstOrDefault(), InvokeSource.DiagnosticProcessor);
                        }

                        // Holds the call for transfer, then opens the dial tone pad on the
                        // requested device, prefilled with DialDigits; the conference variant
                        // below follows the same order.
                        if (pushToTalk.Property == "TransferHoldAndDial")
                        {
                            _cdtManager.TransferHold(button1.FirstOrDefault(), InvokeSource.DiagnosticProcessor);
                            ButtonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.CallAppearance, (AudioDeviceTarget)Convert.ToInt32(pushToTalk.Device), null, pushToTalk.DialDigits);
                        }

                        if (pushToTalk.Property == "CompleteTransfer")
                        {
                            _cdtManager.CompleteTransfer(button1.FirstOrDefault(), InvokeSource.DiagnosticProcessor);
                        }

                        if (pushToTalk.Property == "ConferenceHold")
                        {
                            _cdtManager.ConferenceHold(button1.FirstOrDefault(), InvokeSource.DiagnosticProcessor);
                        }

                        if (pushToTalk.Property == "ConferenceHoldAndDial")
                        {
                            _cdtManager.ConferenceHold(button1.FirstOrDefault(), InvokeSource.DiagnosticProcessor);
                            ButtonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.CallAppearance, (AudioDeviceTarget)Convert.ToInt32(pushToTalk.Device), null, pushToTalk.DialDigits);
                        }

                        // Uses the unsupervised completion when the manager is configured for it,
                        // and the supervised one otherwise.
                        if (pushToTalk.Property == "CompleteConference")
                        {
                            if (_cdtManager.UseUnsupervisedConference)
                            {
                                _cdtManager.CompleteUnsupervisedConference(button1.FirstOrDefault(), InvokeSource.DiagnosticProcessor);
                            }
                            else
                            {
                                _cdtManager.CompleteConference(button1.FirstOrDefault(), InvokeSource.DiagnosticProcessor);
                            }
                        }

                        // Accepting is attempted only from the listed ringing, busy or hold
                        // states; from any other state the command does nothing.
                        if (pushToTalk.Property == "AcceptCall")
                        {
                            if (button1.FirstOrDefault().State == CdtState.URing ||
                                button1.FirstOrDefault().State == CdtState.IRing ||
                                button1.FirstOrDefault().State == CdtState.GRing ||
                                button1.FirstOrDefault().State == CdtState.UBusy ||
                                button1.FirstOrDefault().State == CdtState.PeerRing ||
                                button1.FirstOrDefault().State == CdtState.PeerPreRing ||
                                button1.FirstOrDefault().State == CdtState.IHold ||
                                button1.FirstOrDefault().State == CdtState.IConferenceHold ||
                                button1.FirstOrDefault().State == CdtState.ITransferHold ||
                                button1.FirstOrDefault().State == CdtState.UTransferHold ||
                                button1.FirstOrDefault().State == CdtState.UConferenceHold)
                            {
                                _cdtManager.AcceptCallAsync(pushToTalk.Vcname);
                            }
                        }
                    }
                    else
                    {
                        _cdtManager.AutoDropLineAppearance(button1.FirstOrDefault());
                    }
                }

                // For references with this prefix, the remainder is an extension display name
                // looked up in the PBX manager, ignoring case. Its appearance with InstanceId 1 is
                // invoked on push-to-talk true and released on false.
                const string remoteIndicatorPrefix = "cDT-";
                if (pushToTalk.Vcname.StartsWith(remoteIndicatorPrefix))
                {
                    var extensionName = pushToTalk.Vcname.Substring(remoteIndicatorPrefix.Length);
                    var call = PbxManager.CallStore.Calls.FirstOrDefault(x => x.DisplayExtension.Equals(extensionName, StringComparison.InvariantCultureIgnoreCase));
                    var stateMachine = PbxManager.Extensions.FirstOrDefault(x => x.DisplayName.Equals(extensionName, StringComparison.InvariantCultureIgnoreCase));
                    if (stateMachine != null)
                    {
                        var extension = stateMachine.Appearances.FirstOrDefault(x => x.InstanceId.Equals(1));
                        if (extension != null)
                        {
                            if (pushToTalk.PushToTalk)
                            {
                                extension.InvokeCommand.Execute(null);
                            }
                            else
                            {
                                extension.ReleaseCommand.Execute(null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.Error($"Error processsing diag command : c9RefNum={pushToTalk.Vcname} ptt={pushToTalk.PushToTalk} device={pushToTalk.Device} dialDigits={pushToTalk.DialDigits} Exception=${ex}");
            }
        }

        /// <summary>
        /// Routes an update by the call type of its SoName. Call appearances, non-multicast hoots
        /// and TV audio go to their parsing service, and every other type goes to
        /// DefaultSoUpdateHandling.
        /// </summary>
        private void OnSoUpdated(object sender, SoUpdatedEventArgs ea)
        {
            if (CallButtonTypes.GetCallType(ea.SocketObject.SoName) == CallType.CloudDialTone)
            {
                LogFakeSessionWarnings(ea);

                // If no parsing service is registered for a recognised type, the update is dropped
                // without default handling.
                if (_soParsingServiceLocator.GetService(CallType.CloudDialTone) is { } soParsingService)
                {
                    // The appearance is looked up across all extensions and may be null when none
                    // matches; it is passed to Parse and the timer check regardless.
                    var selectedItem = _cdtManager.Extensions.SelectMany(e => e.Appearances)
                        .FirstOrDefault(a => a.C9RefNum == ea.SocketObject.SoName);
                    soParsingService.Parse(ea.SocketObject, selectedItem);

                    ToggleStartStopWaveFileExpiringTimer(selectedItem);
                    return;
                }
            }
            else if (CallButtonTypes.GetCallType(ea.SocketObject.SoName) == CallType.Hoot)
            {
                LogFakeSessionWarnings(ea);
                if (_soParsingServiceLocator.GetService(CallType.Hoot) is { } soParsingService)
                {
                    // Only non-multicast hoot buttons are parsed; an update for any other hoot
                    // button is dropped.
                    if (ButtonStore.Buttons.FirstOrDefault(x => string.Equals(x.C9RefNum, ea.SocketObject.SoName)) as
                            NonMultiCastHootViewModel is not
                        { } selectedItem)
                    {
                        return;
                    }

                    soParsingService.Parse(ea.SocketObject, selectedItem);

                    ToggleStartStopWaveFileExpiringTimer(selectedItem);
                    return;
                }
            }
            else if (CallButtonTypes.GetCallType(ea.SocketObject.SoName) == CallType.TvAudio)
            {
                LogFakeSessionWarnings(ea);
                if (_soParsingServiceLocator.GetService(CallType.TvAudio) is { } soParsingService)
                {
                    if (ButtonStore.Buttons.FirstOrDefault(x => string.Equals(x.C9RefNum, ea.SocketObject.SoName)) as
                            TvAudioViewModel is not
                        { } selectedItem)
                    {
                        return;
                    }

                    // TV audio updates are parsed without a wave-file timer check.
                    soParsingService.Parse(ea.SocketObject, selectedItem);
                    return;
                }
            }
            else
            {
                DefaultSoUpdateHandling(ea.SocketObject);
            }
        }

        /// <summary>
        /// A session with an empty or null Uname and Uid 0 triggers a warning and a dump of the
        /// whole socket object.
        /// </summary>
        private void LogFakeSessionWarnings(SoUpdatedEventArgs ea)
        {
            if (ea.SocketObject.Sessions.Any(s => string.IsNullOrEmpty(s.Uname) && s.Uid == 0))
            {
                _logService.Warn("Received a fake SO session with Uname=\"null\" and Uid=\"0\"");
                _logService.Warn($"Affected SocketObject: {ea.SocketObject}");
            }
        }

        /// <summary>
        /// Applies an update to the button with the same C9RefNum, then refreshes shared UI state,
        /// panning, the recording timer and auto-connect.
        /// </summary>
        private void DefaultSoUpdateHandling(SocketObject so)
        {
            var selectedItem = ButtonStore.Buttons.FirstOrDefault(x => string.Equals(x.C9RefNum, so.SoName));
            // Unknown references are logged; if the update names a recording file, that is logged
            // as an error because there is no button to attach it to.
            if (selectedItem == null)
            {
                // This is a high priority issue, no known cause.
                _logService.Warn("WARNING! SocketObject for non-existent button " + so.SoName);
                var incomingRecordingFile = so.RecordingFileName();
                if (!string.IsNullOrEmpty(incomingRecordingFile))
                {
                    _logService.Error("CRITICAL ISSUE - Incoming recording file with no possibility to connect to AR: " + incomingRecordingFile);
                }
                return;
            }

            // Push-to-talk state is updated before the general update, so later steps such as
            // panning and auto-connect see the new talking state.
            selectedItem.UpdatedPushToTalk(so);

            selectedItem.SoUpdated(so);

            // Taskbar and signal state read every button, so they are queued on the dispatcher and
            // run after this handler.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetTaskbar();
                SetSignalVisibility();
            }));

            SetPositionAudio(selectedItem as ButtonViewModel);

            // Kept so that a later fake update can remove one session and replay this object.
            selectedItem.LastReceivedSo = so;

            ToggleStartStopWaveFileExpiringTimer(selectedItem);

            // Each update to a shoutdown gives auto-connect another chance, so the configured
            // button is invoked again whenever an update shows it not talking.
            if (selectedItem is IShoutDownViewModel autoConnect)
            {
                SetupAutoConnect(autoConnect);
            }
        }

        /// <summary>
        /// Recomputes which devices the wave-file expiration manager should control, skipping the
        /// work when the triggering item's change cannot affect recording.
        /// </summary>
        private void ToggleStartStopWaveFileExpiringTimer(IDialPadItem selectedItem)
        {
            // Skipped when voice recording is off, when a button says its state change does not
            // affect recording, or when an appearance reports no recording change.
            if (!_userPreferenceCacheService.General.VoiceRecording
                || (selectedItem is IButtonDialPadItem buttonItem && !buttonItem.StateChangeAffectsRecording())
                || selectedItem is ICdtExtensionAppearanceModel { RecordingChanged: false })
            {
                return;
            }

            // Busy buttons qualify unless recording on demand is enabled but not active, and Group
            // and Broadcast call types are always left out.
            var activeOrRingingDevices = ButtonStore.Buttons.Where(b =>
                    b.IsBusy
                    && (
                        b is not IRecordingOnDemandAware { RecordingOnDemandEnabled: true, RecordingOnDemand: false }
                        &&
                        b.CallType != CallType.Group
                        && b.CallType != CallType.Broadcast
                     )
                )
                .ToList();

            // Busy non-multicast hoots where the user is not the talker are removed, unless the
            // user's hoot settings force recording.
            var recordingHootsDevices = activeOrRingingDevices
                .OfType<NonMultiCastHootViewModel>()
                .Where(b => !b.Button.IsTalker && !(_userInfoCacheService.Value?.HootInfo?.ForceRecorded ?? false))
                .ToList<IDialPadItem>();

            // Call appearances are added when they have a recording file and recording is on,
            // whatever their busy state.
            var activeOrRingingCdtDevices = _cdtManager.Extensions.SelectMany(x => x.Appearances.Where(app =>
                !string.IsNullOrEmpty(app.RecordingFile) && app.IsRecordingOn))
                .ToList<IDialPadItem>();

            _waveFileExpirationManager.ControlDialPadDevices(
                activeOrRingingDevices
                    .Except(recordingHootsDevices)
                    .Union(activeOrRingingCdtDevices)
                    .ToList());
        }

        private void OnSpeakerMicLevelChanged(int level)
        {
            SpeakerMicLevel = level;
        }

        /// <summary>
        /// Pans every "sPK" and "hoot" button from the user's configuration by its speaker
        /// position, provided positional audio is on and user info is loaded.
        /// </summary>
        private void SetDefaultPositionAudio()
        {
            var speakPos = 0;
            if (_userInfoCacheService.Value == null)
            {
                return;
            }

            if (_userPreferenceCacheService.AudioSpkr.PositionalAudio)
            {
                foreach (var buttonPadButton in _userInfoCacheService.Value.ButtonArr.Where(x =>
                             x.VcType.Equals("sPK") || x.VcType.Equals("hoot")))
                {
                    // Position 0 gives gains 1.4 and 0, position 1 gives 1 and 1, and position 2
                    // gives 0 and 1.4. Any other position leaves the pan as it was.
                    switch (buttonPadButton.SpeakerPosition)
                    {
                        case 0:
                            _audioControl.SetOutputVolumePan(buttonPadButton.C9RefNum, 1.4f, 0);
                            break;
                        case 1:
                            _audioControl.SetOutputVolumePan(buttonPadButton.C9RefNum, 1, 1);
                            break;
                        case 2:
                            _audioControl.SetOutputVolumePan(buttonPadButton.C9RefNum, 0, 1.4f);
                            break;
                    }

                    if (speakPos++ >= 2)
                    {
                        speakPos = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Pans only shoutdown buttons.
        /// </summary>
        private void SetPositionAudio(ButtonViewModel buttonViewModel)
        {
            if (buttonViewModel is not ShoutDownViewModel)
            {
                return;
            }

            if (_userPreferenceCacheService.AudioSpkr.PositionalAudio)
            {
                // With positional audio, a talking button with active-center enabled, or any
                // button with the handset on, is centered at 1.2 on both sides before its
                // configured position is considered.
                if ((buttonViewModel.PushToTalk && _userPreferenceCacheService.AudioSpkr.PositionalActiveCenter) ||
                    buttonViewModel.IsHandsetOn)
                {
                    _audioControl.SetOutputVolumePan(buttonViewModel.C9RefNum, 1.2f, 1.2f);
                    return;
                }

                switch (buttonViewModel.Button.SpeakerPosition)
                {
                    case 0:
                        _audioControl.SetOutputVolumePan(buttonViewModel.C9RefNum, 1.4f, 0);
                        break;
                    case 1:
                        _audioControl.SetOutputVolumePan(buttonViewModel.C9RefNum, 1, 1);
                        break;
                    case 2:
                        _audioControl.SetOutputVolumePan(buttonViewModel.C9RefNum, 0, 1.4f);
                        break;
                }
            }
            else
            {
                // Without positional audio, a talking button is set to 1.414 on both sides and a
                // listening one to 1 on both.
                if (buttonViewModel.PushToTalk)
                {
                    _audioControl.SetOutputVolumePan(buttonViewModel.C9RefNum, 1.414f, 1.414f);
                }
                else
                {
                    _audioControl.SetOutputVolumePan(buttonViewModel.C9RefNum, 1, 1);
                }
            }
        }

        /// <summary>
        /// The signal shows while any gateway button is talking.
        /// </summary>
        private void SetSignalVisibility()
        {
            SignalVisibility = ButtonStore.Buttons.Any(x => x.IsGatewayButton && x.PushToTalk);
        }

        /// <summary>
        /// The microphone state counts every button that is talking, gateway or not.
        /// </summary>
        private void SetTaskbar()
        {
            EventAggregator.GetEvent<MicrophoneStateChanged>()
                .Publish(ButtonStore.Buttons.Any(x => x.PushToTalk));
        }

        /// <summary>
        /// Invokes the button set as the speaker auto-connect reference, matched case-sensitively,
        /// when it is not already talking. An empty preference disables this.
        /// </summary>
        private void SetupAutoConnect(IShoutDownViewModel button)
        {
            if (button == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(_userPreferenceCacheService.General.SpkrAutoConnectVc) &&
                button.C9RefNum.Equals(_userPreferenceCacheService.General.SpkrAutoConnectVc) && !button.PushToTalk)
            {
                button.Invoke(CompositeInvokeMode.None, InvokeSource.Auto);
            }
        }

        /// <summary>
        /// USB changes before login completes are ignored.
        /// </summary>
        private void OnUsbChanged(DeviceInfo deviceInfo)
        {
            if (_userPreferenceCacheService == null || !_isLoginCompleted)
            {
                return;
            }

            // An added button board with stored preferences opens settings on its page. A removal,
            // or an add without preferences, leaves that page for the audio wizard if it is shown,
            // or unloads it otherwise, and then disables it.
            if (deviceInfo.Equals(KnownDevices.C9ButtonBoard))
            {
                if (deviceInfo.IsAdded && _buttonBoardPreferenceCacheService.ButtonBoard != null)
                {
                    SettingsViewModel.OpenMode = SettingsMode.ButtonBoard;
                    // When settings are already selected, ChangeSelectedViewModel still unloads
                    // and reloads them, which lets the new OpenMode take effect.
                    ChangeSelectedViewModel(SettingsViewModel);
                }
                else
                {
                    var model = SettingsViewModel.SettingsViewModels.OfType<IButtonBoardViewModel>().FirstOrDefault();
                    if (model != null)
                    {
                        if (SettingsViewModel.SelectedViewModel is IButtonBoardViewModel)
                        {
                            SettingsViewModel.OpenMode = SettingsMode.AudioWizard;
                            ChangeSelectedViewModel(SettingsViewModel);
                        }
                        else
                        {
                            model.OnUnloaded();
                        }
                        model.Enabled = false;
                    }
                }
            }

            // Adding the cloud hub device while the button board page is shown moves settings to
            // the audio wizard and disables the button board page. Removing it retires the cloud
            // hub settings page the same way a removed button board is retired.
            if (deviceInfo.Equals(KnownDevices.C9CloudHubIo))
            {
                if (deviceInfo.IsAdded)
                {
                    if (SettingsViewModel.SelectedViewModel is IButtonBoardViewModel)
                    {
                        SettingsViewModel.OpenMode = SettingsMode.AudioWizard;
                        ChangeSelectedViewModel(SettingsViewModel);
                        var model = SettingsViewModel.SettingsViewModels.OfType<IButtonBoardViewModel>().FirstOrDefault();
                        if (model != null)
                        {
                            model.Enabled = false;
                        }
                    }
                }
                else
                {
                    var model = SettingsViewModel.SettingsViewModels.OfType<ICloudHubSettingsViewModel>().FirstOrDefault();
                    if (model != null)
                    {
                        if (SettingsViewModel.SelectedViewModel is ICloudHubSettingsViewModel)
                        {
                            SettingsViewModel.OpenMode = SettingsMode.AudioWizard;
                            ChangeSelectedViewModel(SettingsViewModel);
                        }
                        else
                        {
                            model.OnUnloaded();
                        }
                        model.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Logs the user out through the login manager, passing logoutRest through.
        /// </summary>
        public async Task<LogOffResult> ShutDown(bool logoutRest = true)
        {
            return await _loginManager.Value.DoLogout("Logout User Shutdown", false, false, true, logoutRest);
        }

        public ICommand ToggleSearchCommand { get; }

        public void CloseOpenInterfaces()
        {
            CloseOpenInterfacesAndChangeView(ButtonPadViewModel);
        }

        /// <summary>
        /// Closes pagination, the trader dial pad and the DND menu before switching to the given
        /// view.
        /// </summary>
        public void CloseOpenInterfacesAndChangeView(ISelectableViewModel viewModel)
        {
            PaginationOpen = false;
            _traderDialPadService.Close();
            CloseDnd();
            ChangeSelectedViewModel(viewModel);
        }

        public IPaginationLayoutEditService PaginationLayoutEditService { get; }

        /// <summary>
        /// Switches views unless the current view cancels by returning false from OnUnloaded. It
        /// returns whether the switch happened. The click mode is reset to normal even when the
        /// switch is cancelled.
        /// </summary>
        private bool ChangeSelectedViewModel(ISelectableViewModel newViewModel)
        {
            // A null current view counts as not cancelled. For example, settings with unsaved
            // changes returning false keep settings selected and skip OnLoaded.
            var unloadCancelled = !(SelectedViewModel?.OnUnloaded() ?? true);
            if (!unloadCancelled)
            {
                SelectedViewModel = newViewModel;
                SelectedViewModel?.OnLoaded();

                if (SelectedViewModel != ButtonPadViewModel)
                {
                    PaginationOpen = false;
                    _traderDialPadService.Close();
                }

                // The application size service learns whether a page other than the button pad is
                // shown.
                ApplicationSizeService.ToggleCommunitySettings(SelectedViewModel != ButtonPadViewModel);
            }

            _uiClickModeService.ChangeMode(UIClickMode.Normal);
            return !unloadCancelled;
        }

        /// <summary>
        /// Selecting an already selected view goes back to the button pad. Opening or closing
        /// history also clears the unseen count and reloads extension divert statuses.
        /// </summary>
        private void ToggleSelectedViewModel(ISelectableViewModel newViewModel)
        {
            ChangeSelectedViewModel(newViewModel.Selected ? ButtonPadViewModel : newViewModel);
            if (newViewModel == HistoryViewModel)
            {
                // The count is reset and read back from the service rather than set to zero here.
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
        /// Makes the chosen page the first page, passing false, and closes the page picker.
        /// </summary>
        private void ChangePage(IPage page)
        {
            PaginationService.UpdatePageOne(page, false);
            PaginationOpen = false;
        }

        private void CloseDnd()
        {
            IsDndMenuOpen = false;
        }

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
        /// For matching buttons, ignoring case, a recorder is attached to the socket object and its
        /// message logged to the Dev logger before the button handles the change. Unmatched updates
        /// are ignored.
        /// </summary>
        private void OnRecordingOnDemandUpdated(object sender, SocketObject e)
        {
            var button = ButtonStore.Buttons.OfType<IRecordingOnDemandAwareButton>().FirstOrDefault(b => string.Equals(b.C9RefNum, e.SoName, StringComparison.InvariantCultureIgnoreCase));
            if (button != null)
            {
                var sor = new SocketObjectRecorder(e.SoName, RecorderReason.RecordingOnDemandChanged);
                _logService.Info(sor.GenerateMessage(e, RecordedWhen.Received), Loggers.Dev);
                e.SocketObjectRecorder = sor;
            }
            button?.RecordingOnDemandChanged(e);
        }

        public ICommand CloseCommand { get; }

        private void UserPreferenceCacheServiceOnUserPreferenceSaved(SaveTarget target)
        {
            RefreshButtonBoard(target);
        }

        private void ButtonBoardPreferenceSaved()
        {
            RefreshButtonBoard(SaveTarget.Persisted);
        }

        /// <summary>
        /// Other save targets leave the button board untouched; saves of button board preferences
        /// always count as persisted.
        /// </summary>
        private void RefreshButtonBoard(SaveTarget target)
        {
            if (target == SaveTarget.Persisted || target == SaveTarget.Memory)
            {
                _buttonBoardService.SyncContext();
            }
        }
    }
}
