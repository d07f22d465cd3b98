/*
 * Drives sign-in and sign-out for the Symphony-integrated mode of the client. The constructor
 * stores injected services and builds a login state context, plus a publisher that is handed the
 * integration manager's pipe sender and cache. InitializeAsync names the pipe, initializes the
 * integration manager and builds the step objects. It must run before TryLogin or LogOff, because
 * both use those steps. TryLogin makes up to three attempts; each runs Login's four steps in order
 * and is fully logged out if it fails. LogOff must start on the UI thread and tears down services,
 * gateway and REST session according to the flags in the shared LoginStatus.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.CallWell;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using C9CallTypes.Intercom.Contracts.Services;
using IDynamicIntercomService = QuabeVia.Components.DialBoard.Button.IDynamicIntercomService;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.MediaLogUpload;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.Squirrel;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Config;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Models;
using DrameNix.Common.Pbx;
using DrameNix.Common.Services;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.OS;
using DrameNix.Contracts;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Components.Services.ExtensionServices;

using Prism.Events;
using Prism.Regions;

using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using C9SymphonyIntegration;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.Authentication.LoginServices.LogoffSteps;
using QuabeVia.Components.CallHistory;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.CloudSFU;
using QuabeVia.Components.Community.ConnectionInvite;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.GlobalSearch;
using QuabeVia.Components.Neighbor;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Settings.ButtonBoard;
using C9CallTypes.Pbx.Wpf.Settings;
using QuabeVia.Components.Settings.CloudDialtone;
using QuabeVia.Components.Settings.Groups;
using QuabeVia.Components.ToastNotifications;
using QuabeVia.Components.Transcription;
using QuabeVia.Components.VoiceRecording;
using QuabeVia.Components.NamedPipeManager;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.RingDown.Contracts;
using C9CallTypes.Group.Wpf.Settings;
using C9CallTypes.AudioBroadcast.Contracts;

namespace QuabeVia.Components.Authentication.LoginServices.Strategy
{
    /// <summary>
    /// Specialises LoginStrategyBase for ISymphonyLoginStateContext. LoginStateContext and
    /// LoginStateContextPublisher, assigned in the constructor, are the shared state that the
    /// methods here read or publish to.
    /// </summary>
    public class LoginStrategySymphony : LoginStrategyBase<ISymphonyLoginStateContext>
    {
        /// <summary>
        /// Injected services. Most are only handed on to the step objects built in InitializeSteps.
        /// The strategy itself calls a handful directly, such as the settings caches, the
        /// dispatcher, the PBX start manager, the task factory and the connection provider.
        /// </summary>
        private readonly ILogService _logService;
        private readonly ILogFileUploadService _logFileUploadService;
        private readonly ISystemIOService _ioService;
        private readonly IWaveFileExpirationManager _waveFileExpiringTimer;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly INetworkConnectivityService _networkConnectivityService;
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly IRecordingQueueDatabaseManager _recordingQueueDatabaseManager;
        private readonly IDialogService _dialogService;
        private readonly ITaskFactory _taskFactory;
        private readonly IRestCallService _restCallService;
        private readonly IVersionManager _versionManager;
        private readonly IApplicationParameters _applicationParameters;
        private readonly IGatewayService _gatewayService;
        private readonly ISfuService _sfuService;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAudioService _audioService;
        private readonly IIpMonitor _ipMonitor;
        private readonly ISoftLoginService _softLoginService;
        private readonly IWarningToneService _warningToneService;
        private readonly IRefreshLoginService _refreshLoginService;
        private readonly ISoundPlayer _soundPlayer;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IBroadcastService _broadcastService;
        private readonly ITranscriptionService _transcriptionService;
        private readonly IMainViewModel _mainViewModel;
        /// <summary>
        /// Filled from its own constructor argument, separate from _activityRecordStringService.
        /// This one is given to LogoffStep, while the other is given to LoadButtonsStep.
        /// </summary>
        private readonly IActivityRecordStringService _webActivityRecordStringService;
        private readonly IShellViewModel _shellViewModel;
        private readonly IButtonBoardPresenter _buttonBoardPresenter;
        private readonly ICallHistoryService _callHistoryService;
        private readonly ICallHistoryViewModel _callHistoryViewModel;
        private readonly IGroupsViewModel _groupsViewModel;
        private readonly IPbxStartManager _pbxStartManager;
        private readonly IAppSettings _appSettings;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IIntercomService _intercomService;
        private readonly IDeviceExclusivityService _deviceExclusivityService;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly IDynamicNeighborService _dynamicNeighborService;
        private readonly IShellVisibilityService _shellVisibilityService;
        private readonly ICreateConnectionViewModel _createConnectionViewModel;
        private readonly IRingdownAttributeService _ringdownAttributeService;
        private readonly IConnectionProvider _connectionProvider;
        private readonly IPaginationService _paginationService;
        private readonly INotificationService _notificationService;
        private readonly IExtensionService _extensionService;
        private readonly IContactsRepository _contactsRepository;
        private readonly IProtobufService _protobufService;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly IClickToCallSettingsViewModel _clickToCallSettings;
        private readonly ICloudDialtoneSettingsViewModel _cloudDialtoneSettings;
        private readonly ICallRecordUploadRetryService _callRecordUploadRetryService;
        private readonly ITraderDialPadService _dialPadService;
        private readonly ICallRecordNotificationService _callRecordNotificationService;
        private readonly ICdtExtensionService _cdtExtensionService;
        private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly IAesUtilities _aesUtilities;
        private readonly ICloudHubService _cloudHubService;
        private readonly ICloudHubSettingsService _cloudHubSettingsService;
        private readonly IButtonDisplayService _buttonDisplayService;
        private readonly ICloudDialToneActivityRecordService _cloudDialToneActivityRecordService;
        private readonly IIntercomActivityRecordService _intercomActivityRecordService;
        private readonly IButtonStore _buttonStore;
        private readonly IActivityRecordStringService _activityRecordStringService;
        private readonly IEventGatewayFactory _eventGatewayFactory;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IRecordingStatusService _recordingStatusService;
        private readonly IButtonConnectionManager _buttonConnectionManager;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly IVoiceRecordingService _voiceRecordingService;
        private readonly ILoginDataManager _loginDataManager;
        private readonly IAssemblyService _assemblyService;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly IGlobalSearchViewModel _globalSearchViewModel;
        private readonly ICdtManager _cdtManager;
        private readonly INamedPipeManager _namedPipeManager;
        private readonly IAudioProfileService _audioProfileService;
        /// <summary>
        /// Step objects stay null until InitializeSteps runs. The login step is typed as
        /// UserLoginStepBase so it can hold either UserSymphonyLoginStep or UserLoginStep,
        /// depending on DevAutoLogin.
        /// </summary>
        private UserLoginStepBase _userSymphonyLoginStep;
        private StartAudioEngineStep _startAudioEngineStep;
        private LoadUserPrefStep _loadUserPrefStep;
        private LogoffStep _stepLogoffStep;
        private GatewayLogoffStep _gatewayLogoffStep;
        private UserLogoffStep _userLogoffStep;
        private LoadButtonsStep _loadButtonStep;
        /// <summary>
        /// Set once in the constructor and passed unchanged to LoadUserPrefStep.
        /// </summary>
        List<ApplicationType> _applicationTypes;
        private readonly IVdiModeService _vdiModeService;
        private readonly ILogOffScheduler _logOffScheduler;
        private readonly IToastNotificationsManager _toastNotificationsManager;
        private readonly IMediaLogService _mediaLogService;
        private readonly IAccessTokenManager _accessTokenManager;
        /// <summary>
        /// Stores every dependency, then creates the login state context and its publisher.
        /// SetStateTracker is given the same context object that TryLogin and LogOff later read for
        /// LoginProgressState, LoginStatus and CanCancel.
        /// </summary>
        public LoginStrategySymphony(ILogService logService, ILogFileUploadService logFileUploadService,
            ISystemIOService ioService, IWaveFileExpirationManager waveFileExpiringTimer,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserInfoCacheService userInfoCacheService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IDispatcherProvider dispatcherProvider,
            INetworkConnectivityService networkConnectivityService,
            IDatabaseQueueManager databaseQueueManager,
            IRecordingQueueDatabaseManager recordingQueueDatabaseManager,
            IDialogService dialogService, ITaskFactory taskFactory,
            IRestCallService restCallService,
            IVersionManager versionManager,
            IApplicationParameters applicationParameters,
            IGatewayService gatewayService,
            ISfuService sfuService,
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            IAudioService audioService,
            IIpMonitor ipMonitor,
            ISoftLoginService softLoginService,
            IWarningToneService warningToneService,
            IRefreshLoginService refreshLoginService,
            ISoundPlayer soundPlayer,
            IButtonBoardService buttonBoardService, IBroadcastService broadcastService,
            ITranscriptionService transcriptionService,
            IMainViewModel mainViewModel,
            IGlobalSearchViewModel globalSearchViewModel,
            IActivityRecordStringService webActivityRecordStringService,
            IShellViewModel shellViewModel,
            IButtonBoardPresenter buttonBoardPresenter,
            ICallHistoryService callHistoryService,
            ICallHistoryViewModel callHistoryViewModel,
            IGroupsViewModel groupsViewModel,
            IAppSettings appSettings,
            IPbxStartManager pbxStartManager,
            IAudioDeviceManager audioDeviceManager,
            IIntercomService intercomService,
            IDeviceExclusivityService deviceExclusivityService,
            IDynamicIntercomUserService dynamicIntercomUserService,
            IDynamicNeighborService dynamicNeighborService,
            IShellVisibilityService shellVisibilityService,
            ICreateConnectionViewModel createConnectionViewModel,
            IRingdownAttributeService ringdownAttributeService,
            IConnectionProvider connectionProvider,
            IPaginationService paginationService,
            IExtensionService extensionService,
            IContactsRepository contactsRepository,
            INotificationService notificationService,
            IProtobufService protobufService,
            ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
            IClickToCallSettingsViewModel clickToCallSettings,
            ICloudDialtoneSettingsViewModel cloudDialtoneSettings,
            ICallRecordUploadRetryService callRecordUploadRetryService,
            ITraderDialPadService dialPadService,
            ICallRecordNotificationService callRecordNotificationService,
            ICdtExtensionService cdtExtensionService,
            ButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
            IExtensionInfoCacheService extensionInfoCacheService,
            IAesUtilities aesUtilities,
            ICloudHubService cloudHubService,
            ICloudHubSettingsService cloudHubSettingsService,
            IButtonDisplayService buttonDisplayService,
            IEventGatewayFactory eventGatewayFactory,
            IDynamicIntercomService dynamicIntercomService,
            ICloudDialToneActivityRecordService cloudDialToneActivityRecordService,
            IIntercomActivityRecordService intercomActivityRecordService,
            IButtonStore buttonStore,
            IActivityRecordStringService activityRecordStringService,
            IRecordingStatusService recordingStatusService,
            IButtonConnectionManager buttonConnectionManager,
            IRecordingLocationService recordingLocationService,
            IVoiceRecordingService voiceRecordingService,
            ILoginDataManager loginDataManager,
            ISymphonyIntegrationManager symphonyIntegrationManager,
            IAssemblyService assemblyService,
            IFunctionKeyService functionKeyService,
            IVdiModeService vdiModeService,
            ILogOffScheduler logOffScheduler,
            IToastNotificationsManager toastNotificationsManager,
            INamedPipeManager namedPipeManager,
            IAudioProfileService audioProfileService,
            IMediaLogService mediaLogService,
            IAccessTokenManager accessTokenManager)
        {
            _logService = logService;
            _logFileUploadService = logFileUploadService;
            _ioService = ioService;
            _waveFileExpiringTimer = waveFileExpiringTimer;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _userInfoCacheService = userInfoCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _dispatcherProvider = dispatcherProvider;
            _networkConnectivityService = networkConnectivityService;
            _databaseQueueManager = databaseQueueManager;
            _recordingQueueDatabaseManager = recordingQueueDatabaseManager;
            _dialogService = dialogService;
            _taskFactory = taskFactory;
            _restCallService = restCallService;
            _versionManager = versionManager;
            _applicationParameters = applicationParameters;
            _gatewayService = gatewayService;
            _sfuService = sfuService;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _audioService = audioService;
            _ipMonitor = ipMonitor;
            _softLoginService = softLoginService;
            _warningToneService = warningToneService;
            _refreshLoginService = refreshLoginService;
            _soundPlayer = soundPlayer;
            _buttonBoardService = buttonBoardService;
            _broadcastService = broadcastService;
            _transcriptionService = transcriptionService;
            _mainViewModel = mainViewModel;
            _globalSearchViewModel = globalSearchViewModel;
            _webActivityRecordStringService = webActivityRecordStringService;
            _shellViewModel = shellViewModel;
            _buttonBoardPresenter = buttonBoardPresenter;
            _callHistoryService = callHistoryService;
            _callHistoryViewModel = callHistoryViewModel;
            _groupsViewModel = groupsViewModel;
            _pbxStartManager = pbxStartManager;
            _appSettings = appSettings;
            _audioDeviceManager = audioDeviceManager;
            _intercomService = intercomService;
            _deviceExclusivityService = deviceExclusivityService;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _dynamicNeighborService = dynamicNeighborService;
            _shellVisibilityService = shellVisibilityService;
            _createConnectionViewModel = createConnectionViewModel;
            _ringdownAttributeService = ringdownAttributeService;
            _connectionProvider = connectionProvider;
            _paginationService = paginationService;
            _notificationService = notificationService;
            _extensionService = extensionService;
            _contactsRepository = contactsRepository;
            _protobufService = protobufService;
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            _clickToCallSettings = clickToCallSettings;
            _cloudDialtoneSettings = cloudDialtoneSettings;
            _callRecordUploadRetryService = callRecordUploadRetryService;
            _dialPadService = dialPadService;
            _callRecordNotificationService = callRecordNotificationService;
            _cdtExtensionService = cdtExtensionService;
            _buttonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
            _extensionInfoCacheService = extensionInfoCacheService;
            _aesUtilities = aesUtilities;
            _cloudHubService = cloudHubService;
            _cloudHubSettingsService = cloudHubSettingsService;
            _buttonDisplayService = buttonDisplayService;
            _cloudDialToneActivityRecordService = cloudDialToneActivityRecordService;
            _intercomActivityRecordService = intercomActivityRecordService;
            _buttonStore = buttonStore;
            _activityRecordStringService = activityRecordStringService;
            _eventGatewayFactory = eventGatewayFactory;
            _dynamicIntercomService = dynamicIntercomService;
            _recordingStatusService = recordingStatusService;
            _buttonConnectionManager = buttonConnectionManager;
            _recordingLocationService = recordingLocationService;
            _voiceRecordingService = voiceRecordingService;
            _loginDataManager = loginDataManager;
            // Kept as a public get-only property rather than a private field. It is also used for
            // the pipe name, Initialize, OnLogin and OnLogOff.
            this.SymphonyIntegrationManager = symphonyIntegrationManager;
            _assemblyService = assemblyService;
            _functionKeyService = functionKeyService;
            _vdiModeService = vdiModeService;
            _logOffScheduler = logOffScheduler;
            _mediaLogService = mediaLogService;
            _toastNotificationsManager = toastNotificationsManager;
            _namedPipeManager = namedPipeManager;
            _audioProfileService = audioProfileService;
            _accessTokenManager = accessTokenManager;


            // Fixed list of Browser, Desktop and Mobile, used only as an argument to
            // LoadUserPrefStep.
            _applicationTypes = new List<ApplicationType>
            {
                ApplicationType.Browser,
                ApplicationType.Desktop,
                ApplicationType.Mobile
            };

            // The context is built from the same application parameters the strategy holds. The
            // publisher receives the integration manager's pipe sender and cache.
            LoginStateContext = new SymphonyLoginStateContext(applicationParameters);
            LoginStateContextPublisher = new SymphonyLoginStateContextPublisher(symphonyIntegrationManager.PipeSender, symphonyIntegrationManager.Cache);
            LoginStateContextPublisher.SetStateTracker(LoginStateContext);
        }

        public ISymphonyIntegrationManager SymphonyIntegrationManager { get; }


        /// <summary>
        /// Prepares the strategy for use: turns off username/password login in the state context,
        /// names and initializes the Symphony pipe, then builds the steps. It always returns true
        /// and does not use loginManager or the token source.
        /// </summary>
        public override async Task<bool> InitializeAsync(LoginManager loginManager, CancellationTokenSource cancellationTokenSource)
        {
            LoginStateContext.AllowUsernamePasswordLogin = false;

            // The pipe name is the fixed prefix plus the configured SymphonyHost; for example,
            // host "abc" gives "symphony-c9-abc". It is written to the cache before Initialize
            // runs.
            SymphonyIntegrationManager.Cache.PipeName = "symphony-c9-" + _applicationParameters.SymphonyHost;
            SymphonyIntegrationManager.Initialize();
            // Steps are rebuilt on every call, so a later InitializeAsync replaces the step
            // objects from an earlier one.
            InitializeSteps();
            return true;
        }

        private int symphonyConnectTimeoutMs = 5000000;

        /// <summary>
        /// Upper bound on login attempts per TryLogin call; the loop runs while counter is below
        /// LoginTryCount + 1.
        /// </summary>
        private const int LoginTryCount = 3;

        /// <summary>
        /// Runs login attempts until one succeeds, a result allows no retry, retries are
        /// disallowed, or the wait between attempts is cancelled. Returns true only on success. On
        /// every other exit it publishes NotLoggedIn, raises a relogin through the base class with
        /// the cancel reason, and returns false. message is passed to DoLogout after each failed
        /// attempt.
        /// </summary>
        public override async Task<bool> TryLogin(LoginManager loginManager, string message, bool allowRetry, CancellationTokenSource cancellationTokenSource)
        {
            // counter is incremented at the top of each pass. Passes start with it at 1, 2 and 3
            // and leave it at 2, 3 and 4, so at most three attempts run, and it equals 4 after the
            // third pass however that pass ends.
            int counter = 1;
            while (counter < LoginTryCount + 1)
            {
                counter++;
                // Recomputed on each pass. The cache is used only when there is no local cache
                // error and cache loading is not disabled, and then only if cached data is
                // configured or ActivateCacheLogin is set. Example: a first pass with neither set
                // gives false; if it fails with RetryWithCache, ActivateCacheLogin becomes true
                // and the next pass gives true.
                var loadCacheData = !_loginDataManager.LocalCacheDataError && !_applicationSettingsCacheService.DisableLocalCacheLoad &&
                    (_applicationSettingsCacheService.ApplicationParameters.UseLocalCachedData || _loginDataManager.ActivateCacheLogin);

                // Resets the published state before each attempt: no Symphony status code,
                // LoggingIn, LoggedOff and an empty message, all sent together by PublishAll.
                LoginStateContextPublisher
                    .WithBuilder<ISymphonyLoginStateContextPublisher>()
                    .Publish(SymphonyLoginStatusCode.None)
                    .Publish(LoginProgressState.LoggingIn)
                    .Publish(LoginStatus.LoggedOff, false)
                    .Publish(string.Empty, false)
                    .PublishAll();

                // Login's result code, Retry, RetryWithCache and FailedReason decide everything
                // that follows on this pass.
                LoginStepResult result = await Login(loginManager, loadCacheData, cancellationTokenSource);

                if (result.ResultCode == LoginStepResultCode.Success)
                {
                    // On success, the Success code, LoggedIn and an empty message are published
                    // before the loopback test runs.
                    LoginStateContextPublisher
                        .WithBuilder<ISymphonyLoginStateContextPublisher>()
                        .Publish(SymphonyLoginStatusCode.Success)
                        .Publish(LoginProgressState.LoggedIn)
                        .Publish(string.Empty, false)
                        .PublishAll();

                    await loginManager.DoLoopbackTest();

                    // The PBX start is only queued when the user's dial tone product is CDT and
                    // ForceCdt is off. BeginInvoke places it on the dispatcher and the resulting
                    // task is not awaited, so TryLogin returns true without waiting for the PBX.
                    if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CDT &&
                        !_applicationSettingsCacheService.ApplicationParameters.ForceCdt)
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => { _pbxStartManager.StartPbxAsync(); }));
                    }

                    return true;
                }

                // The failure status is picked in order: a Cancelled result gives
                // LoginProcessCancelled, otherwise Retry gives RetryFailed, otherwise Failed. The
                // message is the login manager's CancelReason for a cancel and the step's
                // FailedReason otherwise.
                LoginStateContextPublisher
                    .WithBuilder<ISymphonyLoginStateContextPublisher>()
                    .Publish(result.ResultCode == LoginStepResultCode.Cancelled
                        ? SymphonyLoginStatusCode.LoginProcessCancelled
                        : result.Retry
                            ? SymphonyLoginStatusCode.RetryFailed
                            : SymphonyLoginStatusCode.Failed)
                    .Publish(result.ResultCode == LoginStepResultCode.Cancelled ? loginManager.CancelReason : result.FailedReason, true)
                    .PublishAll();

                // A retry with cache is dropped when the local cache is known to be bad, so a
                // broken cache cannot keep causing cache retries.
                result.RetryWithCache = result.RetryWithCache && !_loginDataManager.LocalCacheDataError;

                // Cache login is switched on for later passes only when this pass did not already
                // use the cache. A failed cache pass leaves ActivateCacheLogin as it was.
                if (!loadCacheData && result.ResultCode != LoginStepResultCode.Success && result.RetryWithCache)
                {
                    _loginDataManager.ActivateCacheLogin = true;
                }


                // Every failed attempt is fully logged out before any retry, so the next attempt
                // starts with no partly started services. tryCancel is false, so a logout while
                // still LoggingIn tears down rather than cancelling.
                await loginManager.DoLogout(message, isShutdown: false, holdLogoutOnRetry: false, logoutRest: false, tryCancel: false);

                // Stops unless the result asks for some kind of retry and the caller allows
                // retries. A break here on the first or second pass leaves counter below 4, so
                // only NotLoggedIn is published after the loop.
                if (!((result.Retry || result.RetryWithCache) && allowRetry)) break;

                // Shows LoggingIn again for the wait before the next pass.
                LoginStateContextPublisher.Publish(LoginProgressState.LoggingIn);

                try
                {
                    // A cache retry waits CachedLoginWaitTime and goes straight to the next pass;
                    // any other retry waits LoginWaitTime. The wait also runs after a retryable
                    // third pass, before the loop condition ends the loop. Either wait ends early
                    // with TaskCanceledException if the token is cancelled.
                    if (result.RetryWithCache)
                    {
                        await _taskFactory.Delay(loginManager.CachedLoginWaitTime, cancellationTokenSource.Token);
                        continue;
                    }

                    await _taskFactory.Delay(loginManager.LoginWaitTime, cancellationTokenSource.Token);
                }
                catch (TaskCanceledException)
                {
                    // Cancelling during the wait publishes the cancel code, NotLoggedIn and the
                    // cancel reason, then leaves the loop. If the cancel came during the wait
                    // after the third pass, counter is already 4 and the AllRetryFailed branch
                    // below runs as well.
                    LoginStateContextPublisher
                        .WithBuilder<ISymphonyLoginStateContextPublisher>()
                        .Publish(SymphonyLoginStatusCode.LoginProcessCancelled)
                        .Publish(LoginProgressState.NotLoggedIn)
                        .Publish(loginManager.CancelReason, true)
                        .PublishAll();

                    break;
                }
            }

            // counter is 4 whenever the third pass ran, whether the loop ended by its condition or
            // by a break on that pass. Only then is AllRetryFailed published with its fixed
            // message.
            if (counter == LoginTryCount + 1)
            {
                LoginStateContextPublisher
                    .WithBuilder<ISymphonyLoginStateContextPublisher>()
                    .Publish(SymphonyLoginStatusCode.AllRetryFailed)
                    .Publish("Failed to login, all retry attempts consumed", true)
                    .Publish(LoginProgressState.NotLoggedIn)
                    .PublishAll();
            }
            else
            {
                // Exits on the first or second pass publish only NotLoggedIn. On a cancel, the
                // catch above has already published the cancel code and reason.
                LoginStateContextPublisher.Publish(LoginProgressState.NotLoggedIn);
            }

            // Reached on every exit that is not a success; the base class receives the event
            // aggregator and the current cancel reason.
            base.InvokeRelogin(_eventAggregator, loginManager.CancelReason);

            return false;
        }

        /// <summary>
        /// Runs four login steps in a fixed order: user login, user preferences, audio engine, then
        /// buttons. It stops at the first result that is not Success. Each step's result goes
        /// through CancelledResult, so a cancellation seen after a step turns its success into
        /// Cancelled. Only after all four succeed is the Symphony integration told of the login.
        /// </summary>
        private async Task<LoginStepResult> Login(LoginManager loginManager, bool loadCachedData, CancellationTokenSource cancellationTokenSource)
        {
            // Clears the published message at the start of each attempt.
            LoginStateContextPublisher.Publish("", false);

            // With no previous result this is only a cancellation check: Cancelled if the token is
            // already cancelled, otherwise Success.
            LoginStepResult<UserInfo> result = CancelledResult<UserInfo>(cancellationTokenSource);

            if (result.ResultCode != LoginStepResultCode.Success)
                return result;

            // Credentials are passed only in dev auto-login mode, taken from
            // ApplicationParameters; otherwise the user name is empty and the password null. The
            // step also gets LoginWaitTime and this attempt's cache flag.
            LoginStepResult<UserInfo> userLoginResult = await _userSymphonyLoginStep.StartAsync<UserInfo>(loadCachedData, loginManager.LoginWaitTime, LoginStateContextPublisher, cancellationTokenSource,
                _applicationSettingsCacheService.LoginSettings.DevAutoLogin ? _applicationSettingsCacheService.ApplicationParameters.UserName : string.Empty,
                _applicationSettingsCacheService.LoginSettings.DevAutoLogin ? _applicationSettingsCacheService.ApplicationParameters.Password : null,
                String.Empty, false);

            // result keeps the user login result for the rest of the method, and its StatusCode is
            // what the final success result carries.
            result = CancelledResult(cancellationTokenSource, userLoginResult);
            LoginManager.LogMessage(_logService, result, "Login Step 1");

            if (result.ResultCode != LoginStepResultCode.Success)
                return result;

            // The UserInfo from the login step is the only data handed to the preference step.
            UserInfo userInfo = result.Data;
            // Preferences get a fixed 30-second span instead of LoginWaitTime.
            var loadUserPrefResult = CancelledResult(cancellationTokenSource, await _loadUserPrefStep.StartAsync<UserInfo>(loadCachedData, TimeSpan.FromSeconds(30), LoginStateContextPublisher,
                cancellationTokenSource, userInfo));
            LoginManager.LogMessage(_logService, loadUserPrefResult, "Login Step 2");

            if (loadUserPrefResult.ResultCode != LoginStepResultCode.Success)
                return loadUserPrefResult;

            // The audio engine step is started with object as its type argument.
            var startAudioEngineResult = CancelledResult(cancellationTokenSource, await _startAudioEngineStep.StartAsync<object>(loadCachedData, loginManager.LoginWaitTime, LoginStateContextPublisher,
                cancellationTokenSource));
            LoginManager.LogMessage(_logService, startAudioEngineResult, "Login Step 3");

            if (startAudioEngineResult.ResultCode != LoginStepResultCode.Success)
                return startAudioEngineResult;

            // Proxy changes are locked once the audio engine step has succeeded, before buttons
            // load.
            _connectionProvider.CanChangeProxy = false;

            // Last step. Its failure is returned like the others, but after the audio engine step
            // has already run, which leaves work for the logout that TryLogin does after a
            // failure.
            var loadButtonStepResult = CancelledResult(cancellationTokenSource, await _loadButtonStep.StartAsync<object>(loadCachedData, loginManager.LoginWaitTime, LoginStateContextPublisher,
                cancellationTokenSource));

            if (loadButtonStepResult.ResultCode != LoginStepResultCode.Success)
                return loadButtonStepResult;



            // Only reached when all four steps succeeded and no cancellation was seen after any of
            // them.
            SymphonyIntegrationManager.OnLogin();

            // A new result that carries the user login StatusCode but no Data.
            return new LoginStepResult<UserInfo>
            {
                ResultCode = LoginStepResultCode.Success,
                StatusCode = result.StatusCode
            };
        }

        /// <summary>
        /// Merges a step result with the cancellation state. A failed previous result wins, even
        /// when cancellation is also requested. Otherwise a requested cancellation gives Cancelled,
        /// and failing that the previous result, or a new Success when there is none. Example: a
        /// previous Success with the token cancelled gives Cancelled, while a previous Failed with
        /// the token cancelled stays Failed.
        /// </summary>
        private static LoginStepResult<T> CancelledResult<T>(CancellationTokenSource cancellationTokenSource, LoginStepResult<T> previous = null)
        {
            if (previous != null && previous.ResultCode != LoginStepResultCode.Success)
                return previous;

            if (cancellationTokenSource.IsCancellationRequested)
                return new LoginStepResult<T> { ResultCode = LoginStepResultCode.Cancelled };

            return previous ?? new LoginStepResult<T> { ResultCode = LoginStepResultCode.Success };
        }

        /// <summary>
        /// Tears down a session in reverse order of login: services, then gateway, then REST user,
        /// each only if its LoginStatus flag is set. Then it logs off the connection provider,
        /// publishes NotLoggedIn and LoggedOff, and logs how long it took.
        /// </summary>
        public override async Task LogOff(LoginManager loginManager, bool isShutDown, string message, bool logoutRest, bool tryCancel = false)
        {
            // Times the whole logoff for the closing log line.
            var watch = Stopwatch.StartNew();

            // When called off the UI thread, it logs an error and returns with nothing torn down
            // and no state published.
            if (!_dispatcherProvider.Dispatcher.CheckAccess())
            {
                _logService.Error("Logoff must be started from UI thread");
                return;
            }

            // With tryCancel set during LoggingIn, a login that can be cancelled is cancelled with
            // this message instead of being logged out. If CanCancel is false, it falls through to
            // the full logout below.
            if (tryCancel && LoginStateContext.LoginProgressState == LoginProgressState.LoggingIn)
            {
                _logService.Error("Logout requested more than once. INVESTIGATE");
                if (LoginStateContext.CanCancel)
                {
                    loginManager.Cancel(message);
                    return;
                }
            }

            // LoggingOut is published before any teardown, so observers see it while the steps
            // run.
            LoginStateContextPublisher.Publish(LoginProgressState.LoggingOut);

            // LoginStatus is tested with HasFlag, so more than one of the three parts can be set
            // at once and each is torn down on its own.
            if (LoginStateContext.LoginStatus.HasFlag(LoginStatus.LoggedIn))
            {

                // For CDT users the PBX is stopped first. On application shutdown, the start
                // manager is told of it before StopPbx(true).
                if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CDT)
                {
                    if (isShutDown)
                    {
                        _pbxStartManager.OnApplicationShutDown();
                    }

                    _pbxStartManager.StopPbx(true);
                }

                // The integration manager is told of the logoff before the service logoff step
                // runs, the reverse of OnLogin being the last login action.
                SymphonyIntegrationManager.OnLogOff();

                // isShutDown is passed through to the service logoff step.
                var stepLogoffStepResult = await _stepLogoffStep.StartAsync(isShutDown);
                LoginManager.LogMessage(_logService, stepLogoffStepResult, "Logoff Services");
            }

            if (LoginStateContext.LoginStatus.HasFlag(LoginStatus.LoggedInGateway))
            {
                // Gateway logoff is a plain synchronous call, unlike the two awaited steps around
                // it.
                var gatewayLogoffStepResult = _gatewayLogoffStep.Logoff();
                LoginManager.LogMessage(_logService, gatewayLogoffStepResult, "Logoff Gateway");
            }

            if (LoginStateContext.LoginStatus.HasFlag(LoginStatus.LoggedInRest))
            {
                // logoutRest is passed through to the REST user logoff step.
                var userLogoffStepResult = await _userLogoffStep.StartAsync(logoutRest);
                LoginManager.LogMessage(_logService, userLogoffStepResult, "Logoff User");
            }

            // Runs whatever flags were set, even when no part was logged in.
            _connectionProvider.LogOff();

            watch.Stop();
            var timeInMs = watch.ElapsedMilliseconds;

            // Uses the plain builder rather than the Symphony-specific one used in TryLogin; only
            // progress and status are published here.
            LoginStateContextPublisher
                .WithBuilder()
                .Publish(LoginProgressState.NotLoggedIn)
                .Publish(LoginStatus.LoggedOff, false)
                .PublishAll();

            _logService.Info($"Logoff took {timeInMs}ms");
        }

        /// <summary>
        /// Builds every step object from the stored services. Each step receives its own subset of
        /// the same service instances, so login and logoff steps work on the same caches and
        /// managers.
        /// </summary>
        private void InitializeSteps()
        {

            // Normal mode uses UserSymphonyLoginStep, which receives the integration manager. Dev
            // auto-login uses UserLoginStep, which receives the connection provider instead, and
            // Login then feeds it the configured user name and password.
            if (!_applicationSettingsCacheService.LoginSettings.DevAutoLogin)
            {
                _userSymphonyLoginStep = new UserSymphonyLoginStep(_logService, _logFileUploadService, _ioService,_protobufService, _applicationSettingsCacheService,
                _userInfoCacheService, _networkConnectivityService, _databaseQueueManager,
                _recordingQueueDatabaseManager, _dialogService, _taskFactory, _restCallService,
                _versionManager, _applicationParameters, _appSettings, _ipMonitor, _aesUtilities, _loginDataManager, _refreshLoginService, SymphonyIntegrationManager, _assemblyService, _vdiModeService, _accessTokenManager);
            }
            else
            {
                _userSymphonyLoginStep = new UserLoginStep(_logService, _logFileUploadService, _ioService,  _applicationSettingsCacheService,
                    _userInfoCacheService, _networkConnectivityService, _databaseQueueManager,
                    _recordingQueueDatabaseManager, _dialogService, _taskFactory, _restCallService,
                    _versionManager, _applicationParameters, _appSettings, _ipMonitor, _connectionProvider,_protobufService, _aesUtilities, _loginDataManager, _refreshLoginService, _assemblyService, _vdiModeService, _accessTokenManager);

            }
            // Gets the application type list built in the constructor, along with the preference,
            // extension, contact and intercom services.
            _loadUserPrefStep = new LoadUserPrefStep(_logService, _logFileUploadService, _userInfoCacheService, _userPreferenceCacheService,
                _applicationParameters, _taskFactory,
                _deviceExclusivityService, _ringdownAttributeService,
                _callHistoryService, _extensionService,
                _contactsRepository, _protobufService, _paginationService,
                _cdtExtensionService, _buttonBoardPreferenceCacheService,
                _extensionInfoCacheService,
                _dynamicIntercomService, _buttonConnectionManager,
                _loginDataManager, _applicationSettingsCacheService, _applicationTypes,
                _dynamicIntercomUserService, _dynamicNeighborService, _vdiModeService);

            _startAudioEngineStep = new StartAudioEngineStep(_gatewayService, _waveFileExpiringTimer,
                _userInfoCacheService, _taskFactory, _eventGatewayFactory, _vdiModeService, _dynamicNeighborService);

            // The button step is the only step here given the region manager and event aggregator.
            _loadButtonStep = new LoadButtonsStep(_logService, _userPreferenceCacheService, _gatewayService, _sfuService, _userInfoCacheService,
                _audioService, _regionManager, _eventAggregator, _taskFactory, _refreshLoginService,
                _audioDeviceManager, _dynamicIntercomUserService, _speedDialExtensionManagerFactory,
                _clickToCallSettings, _cloudDialtoneSettings, _cloudHubService, _cloudHubSettingsService,
                _buttonDisplayService,
                _activityRecordStringService, _soundPlayer, _recordingLocationService, _voiceRecordingService, _functionKeyService, _vdiModeService, _logOffScheduler, _namedPipeManager, _audioProfileService, _mediaLogService);

            // The service logoff step takes the widest set of services, including some that no
            // login step receives, such as the intercom service and the toast notifications
            // manager.
            _stepLogoffStep = new LogoffStep(_taskFactory, _softLoginService, _warningToneService, _refreshLoginService, _soundPlayer,
                        _buttonBoardService, _broadcastService, _transcriptionService,
                        _mainViewModel, _globalSearchViewModel, _webActivityRecordStringService, _shellViewModel,
                        _buttonBoardPresenter,
                        _callHistoryService, _callHistoryViewModel, _audioDeviceManager,
                        _groupsViewModel, _intercomService,
                        _deviceExclusivityService, _ipMonitor,
                        _dynamicIntercomUserService, _shellVisibilityService,
                        _createConnectionViewModel,
                        _paginationService,
                        _notificationService,
                        _speedDialExtensionManagerFactory,
                        _clickToCallSettings, _cloudDialtoneSettings,
                        _callRecordUploadRetryService, _dialPadService,
                        _waveFileExpiringTimer,
                        _cloudHubService, _cloudHubSettingsService, _cdtExtensionService,
                        _cloudDialToneActivityRecordService,
                        _intercomActivityRecordService, _buttonStore, _recordingStatusService, _recordingLocationService,
                        _buttonConnectionManager, _gatewayService, _functionKeyService, _logOffScheduler, _toastNotificationsManager, _voiceRecordingService, _namedPipeManager, _audioProfileService, _mediaLogService);

            // Gateway logoff needs only the gateway and SFU services.
            _gatewayLogoffStep = new GatewayLogoffStep(_gatewayService, _sfuService);

            // REST user logoff shares the access token manager with both login step variants.
            _userLogoffStep = new UserLogoffStep(_logService, _logFileUploadService, _restCallService, _userInfoCacheService, _callRecordNotificationService,
                _loginDataManager, _connectionProvider, _shellViewModel, _dynamicNeighborService, _accessTokenManager);
        }
    }
}
