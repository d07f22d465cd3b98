/*
 * Runs the login and logoff sequence for a session whose login parameters name a Symphony host.
 * The constructor stores the injected services and builds a login state context plus a publisher
 * that sends state through the integration manager's pipe sender and cache. InitializeAsync names
 * that pipe, initializes the manager and creates the step objects, so it has to run before
 * TryLogin or LogOff. TryLogin makes up to three attempts; each runs Login's four steps (user
 * login, preferences, audio engine, buttons) and publishes status and progress after each outcome.
 * LogOff tears down the cloud hub, gateway, service and user sessions that the LoginStatus flags
 * mark as active, all within one shared 60-second budget.
 */
namespace C9SymphonyIntegration.Login
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using C9ButtonBoard.Contracts;
    using C9ButtonBoard.Contracts.Services;
    using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
    using C9ButtonBoard.Services.ButtonBoardConfiguration;
    using C9CallTypes.AudioBroadcast.Contracts;
    using C9CallTypes.CloudDialTone.Contracts;
    using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
    using C9CallTypes.CloudDialTone.Contracts.Services;
    using C9CallTypes.Intercom.Contracts.ActivityRecord;
    using C9CallTypes.Intercom.Contracts.Services;
    using C9CallTypes.Intercom.Contracts.Services.UserService;
    using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
    using C9CallTypes.Pbx.Contracts.Services.PbxServices;
    using C9CallTypes.RingDown.Contracts;
    using C9CloudHub.Contracts.Services;
    using C9Logging.Contracts;
    using MineTra.Components.Gateway;
    using MineTra.Contracts;
    using DalbeDex.Common.Components.Services.DirectoryServices;
    using DrameNix.Common;
    using DrameNix.Common.Authentication;
    using DrameNix.Common.Compliance;
    using DrameNix.Common.Components;
    using DrameNix.Common.Components.ActivityRecord;
    using DrameNix.Common.Components.ApplicationConfiguration;
    using DrameNix.Common.Components.Audio;
    using DrameNix.Common.Components.CallHistory;
    using DrameNix.Common.Components.ConnectionAmountControl;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Components.Extension;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Components.MediaLogUpload;
    using DrameNix.Common.Components.Notifications;
    using DrameNix.Common.Components.RecordingIndicator;
    using DrameNix.Common.Components.RestCall;
    using DrameNix.Common.Components.Ringer;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.Components.VoiceRecording;
    using DrameNix.Common.Components.WarningTone;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DispatcherProvider;
    using DrameNix.Common.FunctionKeys;
    using DrameNix.Common.Models;
    using DrameNix.Common.ProductType;
    using DrameNix.Common.RemoteControl;
    using DrameNix.Common.Services;
    using DrameNix.Contracts;
    using DrameNix.Contracts.Pagination;
    using QuabeVia.Components;
    using QuabeVia.Components.ApiAnalytics;
    using IIntercomActivityRecordService = C9CallTypes.Intercom.Contracts.ActivityRecord.IIntercomActivityRecordService;
    using QuabeVia.Components.Authentication.LoginServices;
    using QuabeVia.Components.Authentication.LoginServices.Context;
    using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
    using QuabeVia.Components.Authentication.LoginServices.LogoffSteps;
    using QuabeVia.Components.Authentication.LoginServices.Strategy;
    using QuabeVia.Components.CloudSFU;
    using QuabeVia.Components.ExtensionAppearances;
    using QuabeVia.Components.Neighbor;
    using QuabeVia.Components.Transcription;
    using QuabeVia.Components.VoiceRecording;
    using Prism.Events;

    /// <summary>
    /// The base type supplies LoginStateContext and LoginStateContextPublisher, which the
    /// constructor fills in. Every method here reports progress through that publisher rather than
    /// by returning detail to the caller.
    /// </summary>
    public class LoginStrategySymphony : LoginStrategyBase<ISymphonyLoginStateContext>
    {
        private readonly ILogService _logService;
        private readonly ILogFileUploadService _logFileUploadService;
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
        private readonly ILogonLogoffServiceApi _logonLogoffServiceApi;
        private readonly IRestCallService _restCallService;
        private readonly IApplicationParameters _applicationParameters;
        private readonly IGatewayService _gatewayService;
        private readonly ISfuService _sfuService;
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
        private readonly IActivityRecordStringService _webActivityRecordStringService;
        private readonly IButtonBoardPresenter _buttonBoardPresenter;
        private readonly ICallHistoryService _callHistoryService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IPbxStartManager _pbxStartManager;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IIntercomService _intercomService;
        private readonly IDeviceExclusivityService _deviceExclusivityService;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly IDynamicNeighborService _dynamicNeighborService;
        private readonly IRingdownAttributeService _ringdownAttributeService;
        private readonly IConnectionProvider _connectionProvider;
        private readonly IPaginationService _paginationService;
        private readonly INotificationService _notificationService;
        private readonly IExtensionService _extensionService;
        private readonly IContactsRepository _contactsRepository;
        private readonly IProtobufService _protobufService;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly ICallRecordUploadRetryService _callRecordUploadRetryService;
        private readonly ICallRecordNotificationService _callRecordNotificationService;
        private readonly ICdtExtensionService _cdtExtensionService;
        private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly IAesUtilities _aesUtilities;
        private readonly ICloudHubService _cloudHubService;
        private readonly ICloudHubSettingsService _cloudHubSettingsService;
        private readonly ICloudDialToneActivityRecordService _cloudDialToneActivityRecordService;
        private readonly IIntercomActivityRecordService _intercomActivityRecordService;
        private readonly IButtonStore _buttonStore;
        private readonly IActivityRecordStringService _activityRecordStringService;
        private readonly IEventGatewayFactory _eventGatewayFactory;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        /// <summary>
        /// The step fields from here to _loadButtonStep are assigned only in InitializeSteps, so
        /// they stay null until InitializeAsync has run. Login and LogOff call them without a null
        /// check.
        /// </summary>
        private UserLoginStepBase _userSymphonyLoginStep;
        private StartAudioEngineStep _startAudioEngineStep;
        private LoadUserPrefStep _loadUserPrefStep;
        private LogoffStep _stepLogoffStep;
        private GatewayLogoffStep _gatewayLogoffStep;
        private CloudHubLogoffStep _cloudHubLogoffStep;
        private UserLogoffStep _userLogoffStep;
        private LoadButtonsStep _loadButtonStep;
        private readonly IRecordingStatusService _recordingStatusService;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly IVoiceRecordingService _voiceRecordingService;
        private readonly ILoginDataManager _loginDataManager;
        private readonly IAssemblyService _assemblyService;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly ICdtManager _cdtManager;
        /// <summary>
        /// Filled in the constructor and handed as-is to LoadUserPrefStep. Its contents are the
        /// only product types this strategy passes to that step.
        /// </summary>
        private readonly List<ProductType> _productTypes;
        private readonly IVdiModeService _vdiModeService;
        private readonly ILogOffScheduler _logOffScheduler;
        private IMediaLogService _mediaLogService;
        private readonly IAudioProfileService _audioProfileService;
        private readonly IAccessTokenManager _accessTokenManager;
        private readonly ITraderProductTypeService _traderProductTypeService;
        private readonly IConnectionCountController _connectionCountController;
        private readonly IRemoteControllerManager _remoteControllerManager;
        private readonly ICallRecordManager _callRecordManager;
        private readonly IRecordingIndicatorService _recordingIndicatorService;
        private readonly ISanitiseCallRecordService _sanitiseCallRecordService;
        private readonly IComplianceManager _complianceManager;
        private readonly IApplicationSizeService _applicationSizeService;
        private int symphonyConnectTimeoutMs = 5000000;

        /// <summary>
        /// Assigns every dependency, builds the product-type list, then creates the context and
        /// publisher. The symphonyIntegrationManager argument is used directly for the publisher's
        /// pipe sender and cache, so it must already expose both when the constructor runs.
        /// </summary>
        public LoginStrategySymphony(
            ILogService logService,
            ILogFileUploadService logFileUploadService,
            IWaveFileExpirationManager waveFileExpiringTimer,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserInfoCacheService userInfoCacheService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IDispatcherProvider dispatcherProvider,
            INetworkConnectivityService networkConnectivityService,
            IDatabaseQueueManager databaseQueueManager,
            IRecordingQueueDatabaseManager recordingQueueDatabaseManager,
            IDialogService dialogService,
            ITaskFactory taskFactory,
            ILogonLogoffServiceApi logonLogoffServiceApi,
            IRestCallService restCallService,
            IApplicationParameters applicationParameters,
            IGatewayService gatewayService,
            ISfuService sfuService,
            IEventAggregator eventAggregator,
            IAudioService audioService,
            IIpMonitor ipMonitor,
            ISoftLoginService softLoginService,
            IWarningToneService warningToneService,
            IRefreshLoginService refreshLoginService,
            ISoundPlayer soundPlayer,
            IButtonBoardService buttonBoardService,
            IBroadcastService broadcastService,
            ITranscriptionService transcriptionService,
            IActivityRecordStringService webActivityRecordStringService,
            IButtonBoardPresenter buttonBoardPresenter,
            ICallHistoryService callHistoryService,
            IAppSettingsService appSettingsService,
            IPbxStartManager pbxStartManager,
            IAudioDeviceManager audioDeviceManager,
            IIntercomService intercomService,
            IDeviceExclusivityService deviceExclusivityService,
            IDynamicIntercomUserService dynamicIntercomUserService,
            IDynamicNeighborService dynamicNeighborService,
            IRingdownAttributeService ringdownAttributeService,
            IConnectionProvider connectionProvider,
            IPaginationService paginationService,
            IExtensionService extensionService,
            IContactsRepository contactsRepository,
            INotificationService notificationService,
            IProtobufService protobufService,
            ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
            ICallRecordUploadRetryService callRecordUploadRetryService,
            ICallRecordNotificationService callRecordNotificationService,
            ICdtExtensionService cdtExtensionService,
            ButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
            IExtensionInfoCacheService extensionInfoCacheService,
            IAesUtilities aesUtilities,
            ICloudHubService cloudHubService,
            ICloudHubSettingsService cloudHubSettingsService,
            IEventGatewayFactory eventGatewayFactory,
            IDynamicIntercomService dynamicIntercomService,
            ICloudDialToneActivityRecordService cloudDialToneActivityRecordService,
            IIntercomActivityRecordService intercomActivityRecordService,
            IButtonStore buttonStore,
            IActivityRecordStringService activityRecordStringService,
            IRecordingStatusService recordingStatusService,
            IRecordingLocationService recordingLocationService,
            IVoiceRecordingService voiceRecordingService,
            ILoginDataManager loginDataManager,
            ISymphonyIntegrationManager symphonyIntegrationManager,
            IAssemblyService assemblyService,
            IFunctionKeyService functionKeyService,
            IVdiModeService vdiModeService,
            ILogOffScheduler logOffScheduler,
            IAudioProfileService audioProfileService,
            IMediaLogService mediaLogService,
            IAccessTokenManager accessTokenManager,
            ICallRecordManager callRecordManager,
            ISanitiseCallRecordService sanitiseCallRecordService,
            ITraderProductTypeService traderProductTypeService,
            IConnectionCountController connectionCountController,
            IRemoteControllerManager remoteControllerManager,
            IRecordingIndicatorService recordingIndicatorService,
            IComplianceManager complianceManager,
            IApplicationSizeService applicationSizeService)
        {
            this._logService = logService;
            this._logFileUploadService = logFileUploadService;
            this._waveFileExpiringTimer = waveFileExpiringTimer;
            this._applicationSettingsCacheService = applicationSettingsCacheService;
            this._userInfoCacheService = userInfoCacheService;
            this._userPreferenceCacheService = userPreferenceCacheService;
            this._dispatcherProvider = dispatcherProvider;
            this._networkConnectivityService = networkConnectivityService;
            this._databaseQueueManager = databaseQueueManager;
            this._recordingQueueDatabaseManager = recordingQueueDatabaseManager;
            this._dialogService = dialogService;
            this._taskFactory = taskFactory;
            this._logonLogoffServiceApi = logonLogoffServiceApi;
            this._restCallService = restCallService;
            this._applicationParameters = applicationParameters;
            this._gatewayService = gatewayService;
            this._sfuService = sfuService;
            this._eventAggregator = eventAggregator;
            this._audioService = audioService;
            this._ipMonitor = ipMonitor;
            this._softLoginService = softLoginService;
            this._warningToneService = warningToneService;
            this._refreshLoginService = refreshLoginService;
            this._soundPlayer = soundPlayer;
            this._buttonBoardService = buttonBoardService;
            this._broadcastService = broadcastService;
            this._transcriptionService = transcriptionService;
            this._webActivityRecordStringService = webActivityRecordStringService;
            this._buttonBoardPresenter = buttonBoardPresenter;
            this._callHistoryService = callHistoryService;
            this._appSettingsService = appSettingsService;
            this._pbxStartManager = pbxStartManager;
            this._audioDeviceManager = audioDeviceManager;
            this._intercomService = intercomService;
            this._deviceExclusivityService = deviceExclusivityService;
            this._dynamicIntercomUserService = dynamicIntercomUserService;
            this._dynamicNeighborService = dynamicNeighborService;
            this._ringdownAttributeService = ringdownAttributeService;
            this._connectionProvider = connectionProvider;
            this._paginationService = paginationService;
            this._notificationService = notificationService;
            this._extensionService = extensionService;
            this._contactsRepository = contactsRepository;
            this._protobufService = protobufService;
            this._speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            this._callRecordUploadRetryService = callRecordUploadRetryService;
            this._callRecordNotificationService = callRecordNotificationService;
            this._cdtExtensionService = cdtExtensionService;
            this._buttonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
            this._extensionInfoCacheService = extensionInfoCacheService;
            this._aesUtilities = aesUtilities;
            this._cloudHubService = cloudHubService;
            this._cloudHubSettingsService = cloudHubSettingsService;
            this._cloudDialToneActivityRecordService = cloudDialToneActivityRecordService;
            this._intercomActivityRecordService = intercomActivityRecordService;
            this._buttonStore = buttonStore;
            this._activityRecordStringService = activityRecordStringService;
            this._eventGatewayFactory = eventGatewayFactory;
            this._dynamicIntercomService = dynamicIntercomService;
            this._recordingStatusService = recordingStatusService;
            this._recordingLocationService = recordingLocationService;
            this._voiceRecordingService = voiceRecordingService;
            this._loginDataManager = loginDataManager;
            this.SymphonyIntegrationManager = symphonyIntegrationManager;
            this._assemblyService = assemblyService;
            this._functionKeyService = functionKeyService;
            this._vdiModeService = vdiModeService;
            this._logOffScheduler = logOffScheduler;
            this._mediaLogService = mediaLogService;
            this._audioProfileService = audioProfileService;
            this._accessTokenManager = accessTokenManager;
            this._callRecordManager = callRecordManager;
            this._sanitiseCallRecordService = sanitiseCallRecordService;
            this._traderProductTypeService = traderProductTypeService;
            this._connectionCountController = connectionCountController;
            this._remoteControllerManager = remoteControllerManager;
            this._recordingIndicatorService = recordingIndicatorService;
            this._complianceManager = complianceManager;
            this._applicationSizeService = applicationSizeService;

            // Four product types, in this order, are offered to the preference step. The list is
            // created once per strategy instance and is never changed afterwards.
            this._productTypes = new List<ProductType>()
                                {
                                    ProductType.Standard,
                                    ProductType.Mars,
                                    ProductType.ScalableTrader,
                                    ProductType.SeniorMso,
                                };

            // The context is built from the injected application parameters. The publisher is
            // built from the integration manager's PipeSender and Cache, so published login state
            // travels over the pipe whose name InitializeAsync sets later.
            this.LoginStateContext = new SymphonyLoginStateContext(applicationParameters);
            this.LoginStateContextPublisher = new SymphonyLoginStateContextPublisher(symphonyIntegrationManager.PipeSender, symphonyIntegrationManager.Cache);
            // Runs after both objects exist because it hands the context to the publisher as its
            // state tracker. Methods below read LoginProgressState, LoginStatus and CanCancel back
            // from the context after publishing.
            this.LoginStateContextPublisher.SetStateTracker(this.LoginStateContext);
        }

        /// <summary>
        /// Exposed publicly and also passed into UserSymphonyLoginStep. Login calls OnLogin on it
        /// and LogOff calls OnLogOff on it.
        /// </summary>
        public ISymphonyIntegrationManager SymphonyIntegrationManager { get; }
        
        /// <summary>
        /// The login manager asks this to decide whether this strategy handles the session.
        /// </summary>
        public override bool CanHandleLogin(LoginParameters parameters)
        {
            // A null or empty SymphonyHost returns false; any other value, even whitespace,
            // selects this strategy.
            return !string.IsNullOrEmpty(parameters.SymphonyHost);
        }

        /// <summary>
        /// Prepares the integration manager and the step objects, and always returns true. Nothing
        /// is awaited, so the work completes before the returned task does.
        /// </summary>
        public override async Task<bool> InitializeAsync(LoginManager loginManager, CancellationTokenSource cancellationTokenSource)
        {
            // The flag is cleared on every initialization, so the context reports that a plain
            // username and password login is not offered under this strategy.
            this.LoginStateContext.AllowUsernamePasswordLogin = false;

            // The pipe name is the fixed prefix plus the host from the application parameters, for
            // example host "abc" gives "symphony-c9-abc". It is set before Initialize so the
            // manager starts with the right name.
            this.SymphonyIntegrationManager.Cache.PipeName = "symphony-c9-" + this._applicationParameters.SymphonyHost;
            this.SymphonyIntegrationManager.Initialize();

            // Runs last, after the manager is initialized. UserSymphonyLoginStep receives the
            // manager itself, and every later login or logoff call depends on the steps created
            // here.
            this.InitializeSteps();

            return true;
        }

        /// <summary>
        /// Returns true as soon as one attempt succeeds. Otherwise it returns false after
        /// publishing the final state and calling InvokeRelogin. allowRetry false limits it to a
        /// single attempt, and message is passed through to DoLogout after each failed attempt.
        /// </summary>
        public override async Task<bool> TryLogin(LoginManager loginManager, string message, bool allowRetry, CancellationTokenSource cancellationTokenSource)
        {
            // The counter is incremented at the top of each pass, so the passes run with values 2,
            // 3 and 4. That gives at most three attempts, and the check after the loop tests for
            // 4.
            var counter = 1;

            // Each pass runs one full Login. After a failure it either waits and loops, or breaks
            // out.
            while (counter < 4)
            {
                counter++;
                var loadCacheData = false;

                // Cached data is used only if no local cache error is recorded and cache loading
                // is not disabled, and then only if the parameters ask for it or an earlier failed
                // attempt activated cache login. For example, after a first attempt fails with
                // RetryWithCache, the second attempt loads cached data.
                if (!this._loginDataManager.LocalCacheDataError && !this._applicationSettingsCacheService.DisableLocalCacheLoad
                    && (this._applicationSettingsCacheService.ApplicationParameters.UseLocalCachedData || this._loginDataManager.ActivateCacheLogin))
                {
                    loadCacheData = true;
                }

                // Set before every attempt and cleared only on the success path below. A run that
                // ends in failure leaves it set.
                this._accessTokenManager.PendingLoginLogout = true;

                // Resets the published state for a fresh attempt: no Symphony status code,
                // progress LoggingIn, status LoggedOff and an empty message. The PublishAll call
                // sends them together.
                this.LoginStateContextPublisher
                    .WithBuilder<ISymphonyLoginStateContextPublisher>()
                    .Publish(SymphonyLoginStatusCode.None)
                    .Publish(LoginProgressState.LoggingIn)
                    .Publish(LoginStatus.LoggedOff, false)
                    .Publish(string.Empty, false)
                    .PublishAll();

                // Runs the four steps. A Cancelled result code means the token was seen as
                // cancelled between steps.
                var result = await this.Login(loginManager, loadCacheData, cancellationTokenSource);

                // Success is the only exit that returns true. Every other result code falls
                // through to the failure publishing and logout below.
                if (result.ResultCode == LoginStepResultCode.Success)
                {
                    this.LoginStateContextPublisher
                        .WithBuilder<ISymphonyLoginStateContextPublisher>()
                        .Publish(SymphonyLoginStatusCode.Success)
                        .Publish(LoginProgressState.LoggedIn)
                        .Publish(string.Empty, false)
                        .PublishAll();

                    // Cleared only after the LoggedIn state has been published.
                    this._accessTokenManager.PendingLoginLogout = false;

                    // Awaited before any PBX start is queued, so the loopback test finishes first.
                    await loginManager.DoLoopbackTest();

                    // PBX is started only when the user's dial tone product is Pbx and the
                    // parameters do not force Cdt.
                    if (this._userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx 
                        && !this._applicationSettingsCacheService.ApplicationParameters.ForceCdt)
                    {
                        // The start is queued on the UI dispatcher and not awaited, so TryLogin
                        // returns true without waiting for the PBX to start.
                        this._dispatcherProvider.Dispatcher.BeginInvoke(
                            (Action)(() =>
                                        {
                                            this._pbxStartManager.StartPbxAsync();
                                        }));
                    }

                    return true;
                }

                // Cancellation takes priority over the Retry flag. A cancelled attempt reports
                // LoginProcessCancelled with the manager's cancel reason. Other failures report
                // TransientError or FatalError with the step's failure reason.
                this.LoginStateContextPublisher
                    .WithBuilder<ISymphonyLoginStateContextPublisher>()
                    .Publish(
                        result.ResultCode == LoginStepResultCode.Cancelled
                            ? SymphonyLoginStatusCode.LoginProcessCancelled
                            : result.Retry
                                ? SymphonyLoginStatusCode.TransientError
                                : SymphonyLoginStatusCode.FatalError)
                    .Publish(result.ResultCode == LoginStepResultCode.Cancelled ? loginManager.CancelReason : result.FailedReason, true)
                    .PublishAll();

                // A recorded local cache error turns off any request to retry with cache, so a
                // broken cache is never used for the next attempt.
                result.RetryWithCache = result.RetryWithCache && !this._loginDataManager.LocalCacheDataError;

                // Only an attempt made without cached data can switch cache login on. The
                // ResultCode test always passes here, because success has already returned above.
                if (!loadCacheData && result.ResultCode != LoginStepResultCode.Success && result.RetryWithCache)
                {
                    this._loginDataManager.ActivateCacheLogin = true;
                }

                // Every failed attempt is logged out before any retry, with REST logout and
                // cancellation both turned off. That cleans up partial state from the steps that
                // did succeed.
                await loginManager.DoLogout(message, isShutDown: false, logoutRest: false, tryCancel: false);

                // Retrying needs both a retry flag on the result and allowRetry. Otherwise the
                // loop breaks and the NotLoggedIn or AllRetryFailed state is published.
                if ((result.Retry || result.RetryWithCache) && allowRetry)
                {
                    this.LoginStateContextPublisher.Publish(LoginProgressState.LoggingIn);
                    try
                    {
                        // A cache retry waits CachedLoginWaitTime and goes straight to the next
                        // pass. The continue stops the LoginWaitTime delay below from also
                        // running.
                        if (result.RetryWithCache)
                        {
                            await this._taskFactory.Delay(loginManager.CachedLoginWaitTime, cancellationTokenSource.Token);
                            continue;
                        }

                        // A plain retry waits LoginWaitTime and then reaches the end of the loop
                        // body, which starts the next pass.
                        await this._taskFactory.Delay(loginManager.LoginWaitTime, cancellationTokenSource.Token);
                    }
                    catch (TaskCanceledException)
                    {
                        // Cancelling the token during either delay ends retrying. It publishes the
                        // cancelled code, NotLoggedIn and the manager's cancel reason, then leaves
                        // the loop.
                        this.LoginStateContextPublisher
                            .WithBuilder<ISymphonyLoginStateContextPublisher>()
                            .Publish(SymphonyLoginStatusCode.LoginProcessCancelled)
                            .Publish(LoginProgressState.NotLoggedIn)
                            .Publish(loginManager.CancelReason, true)
                            .PublishAll();
                        // If this happens on the third pass, the counter is already 4, so
                        // AllRetryFailed is published after this as well.
                        break;
                    }
                }
                else
                {
                    // Reached when no retry applies or allowRetry is false.
                    break;
                }
            }

            // Reached with counter 4 whenever the loop ended during or after the third attempt.
            // That case publishes AllRetryFailed instead of a plain return to NotLoggedIn.
            if (counter == 4)
            {
                this.LoginStateContextPublisher.WithBuilder<ISymphonyLoginStateContextPublisher>()
                    .Publish(SymphonyLoginStatusCode.AllRetryFailed)
                    .Publish("Failed to login, all retry attempts consumed", true)
                    .Publish(LoginProgressState.NotLoggedIn)
                    .PublishAll();
            }
            else
            {
                // Used when the loop broke before the third pass.
                this.LoginStateContextPublisher.Publish(LoginProgressState.NotLoggedIn);
            }

            // Runs on every failing path, cancelled or not, and passes the manager's cancel
            // reason, which may not be set when there was no cancellation.
            this.InvokeRelogin(this._eventAggregator, loginManager.CancelReason);

            return false;
        }

        /// <summary>
        /// Runs the steps in a fixed order and returns the first result that is not Success, so
        /// each step only runs once the earlier steps succeeded. On success the result carries step
        /// 1's StatusCode and no Data.
        /// </summary>
        private async Task<LoginStepResult> Login(LoginManager loginManager, bool loadCachedData, CancellationTokenSource cancellationTokenSource)
        {
            // Clears the message before any step runs, so text from an earlier attempt does not
            // carry over.
            this.LoginStateContextPublisher.Publish(string.Empty, false);

            // Called with no argument, this only checks the token, so a login that was cancelled
            // before it started returns Cancelled without contacting anything.
            var step1Result = ValidateCancellation<UserInfo>();

            if (step1Result.ResultCode != LoginStepResultCode.Success)
            {
                return step1Result;
            }

            // Step 1 Login
            var step2Result =
                ValidateCancellation(
                    await this._userSymphonyLoginStep.StartAsync<UserInfo>(
                        loadCachedData,
                        loginManager.LoginWaitTime,
                        this.LoginStateContextPublisher,
                        cancellationTokenSource,
                        this._applicationSettingsCacheService.LoginSettings.DevAutoLogin ? this._applicationSettingsCacheService.ApplicationParameters.UserName : string.Empty,
                        this._applicationSettingsCacheService.LoginSettings.DevAutoLogin
                            ? this._applicationSettingsCacheService.ApplicationParameters.Password
                            : null,
                        string.Empty,
                        false));

            // Logged before the result is checked, so failures of this step are also logged.
            LoginManager.LogMessage(_logService, step2Result, "Login Step 1");

            if (step2Result.ResultCode != LoginStepResultCode.Success)
            {
                return step2Result;
            }

            // The user info from the login step is the input that the preference step loads
            // against.
            var userInfo = step2Result.Data;

            // Step 2 Load Symphony User Preferences
            var step3Result =
                ValidateCancellation(
                    await this._loadUserPrefStep.StartAsync<UserInfo>(
                        loadCachedData,
                        TimeSpan.FromSeconds(30),
                        this.LoginStateContextPublisher,
                        cancellationTokenSource,
                        userInfo));

            // The preference step above has a fixed 30-second limit rather than LoginWaitTime.
            LoginManager.LogMessage(this._logService, step3Result, "Login Step 2");

            if (step3Result.ResultCode != LoginStepResultCode.Success)
            {
                return step3Result;
            }

            // Step 3 Start Media Engine
            var step9Result = ValidateCancellation(await this._startAudioEngineStep.StartAsync<object>(loadCachedData, loginManager.LoginWaitTime, this.LoginStateContextPublisher, cancellationTokenSource));

            LoginManager.LogMessage(this._logService, step9Result, "Login Step 3");

            if (step9Result.ResultCode != LoginStepResultCode.Success)
            {
                return step9Result;
            }

            // Set after the audio engine starts and before buttons load. Nothing in this class
            // sets it back to true, even when a later step fails.
            this._connectionProvider.CanChangeProxy = false;

            // Step 4 Load User Buttons
            var step4Result = ValidateCancellation(await this._loadButtonStep.StartAsync<object>(loadCachedData, loginManager.LoginWaitTime, this.LoginStateContextPublisher, cancellationTokenSource));

            // This result is returned without a LogMessage call, unlike steps 1 to 3.
            if (step4Result.ResultCode != LoginStepResultCode.Success)
            {
                return step4Result;
            }

            // Called only after all four steps succeed, so the integration manager is told about
            // the login only on a complete success.
            this.SymphonyIntegrationManager.OnLogin();

            // The success result carries only the code and step 1's StatusCode. TryLogin does not
            // read Data from it.
            return new LoginStepResult<UserInfo>
            {
                ResultCode = LoginStepResultCode.Success,
                StatusCode = step2Result.StatusCode
            };

            // Checks a step result and the shared token. A failed result is returned unchanged
            // even if cancellation was requested, so its failure reason is kept.
            LoginStepResult<T> ValidateCancellation<T>(LoginStepResult<T> previous = null)
            {
                // Failure takes priority over cancellation here, because the failure reason is
                // more useful to report.
                if (previous != null && previous.ResultCode != LoginStepResultCode.Success)
                {
                    return previous;
                }

                // A successful step is still turned into Cancelled when the token is cancelled.
                // The new result has no FailedReason, which is why TryLogin reports
                // loginManager.CancelReason for Cancelled results.
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return new LoginStepResult<T>
                    {
                        ResultCode = LoginStepResultCode.Cancelled
                    };
                }

                // With no previous result and no cancellation, a fresh Success result lets Login
                // carry on.
                return previous ?? new LoginStepResult<T>
                {
                    ResultCode = LoginStepResultCode.Success
                };
            }
        }

        /// <summary>
        /// Returns NotRan when called off the UI thread or when it cancels a login in progress. It
        /// returns TimedOut when a step runs past the shared limit, and Completed after the full
        /// teardown.
        /// </summary>
        public override async Task<LogOffResult> LogOff(LoginManager loginManager, bool isShutDown, string message, bool logoutRest, bool tryCancel = false)
        {
            // Created once before anything runs and shared by both waits, so the 60 seconds cover
            // all steps together. For example, if the services step takes 50 seconds, the user
            // logoff has about 10 seconds left.
            var timeoutTask = this._taskFactory.Delay(TimeSpan.FromSeconds(60));
            // The timing is logged only when logoff completes. The early NotRan and TimedOut
            // returns log no duration.
            Stopwatch watch = Stopwatch.StartNew();

            // Must be called on the UI thread. From any other thread nothing is torn down and NotRan
            // is returned.
            if (!this._dispatcherProvider.Dispatcher.CheckAccess())
            {
                this._logService.Error("Logoff must be started from UI thread");
                return LogOffResult.NotRan;
            }

            // With tryCancel set during LoggingIn, a cancellable login is cancelled and nothing is
            // torn down. If the login cannot be cancelled, the full logoff below still runs.
            if (tryCancel && this.LoginStateContext.LoginProgressState == LoginProgressState.LoggingIn)
            {
                this._logService.Error("Logout requested more than once. INVESTIGATE");

                // CanCancel is read from the context, so it reflects whatever state was last
                // published.
                if (this.LoginStateContext.CanCancel)
                {
                    loginManager.Cancel(message);
                    return LogOffResult.NotRan;
                }
            }

            // Published before the first step, so observers see LoggingOut even if a step later
            // times out.
            this.LoginStateContextPublisher.Publish(LoginProgressState.LoggingOut);

            // Cloud Hub
            if (this.LoginStateContext.LoginStatus.HasFlag(LoginStatus.LoggedIn))
            {
                // Runs first, and only when the LoggedIn flag is set. Its result is logged but
                // never stops the logoff.
                var cloudHubStep = await this._cloudHubLogoffStep.StartAsync(isShutDown);
                LoginManager.LogMessage(this._logService, cloudHubStep, "Logoff Cloud hub");
            }

            // Gateway Services
            if (this.LoginStateContext.LoginStatus.HasFlag(LoginStatus.LoggedInGateway))
            {
                // This gateway logoff is synchronous and runs only when the LoggedInGateway flag
                // is set. It comes before the services logoff.
                var step4 = this._gatewayLogoffStep.Logoff();
                LoginManager.LogMessage(this._logService, step4, "Logoff Gateway");
            }

            // Services Logoff
            if (this.LoginStateContext.LoginStatus.HasFlag(LoginStatus.LoggedIn))
            {
                // Gated on the LoggedIn flag, the same flag as the CloudHub step. PBX is
                // stopped before the remaining services.
                if (this._userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
                {
                    // The shutdown hook runs only during application shutdown, before the stop.
                    if (isShutDown)
                    {
                        this._pbxStartManager.OnApplicationShutDown();
                    }

                    // Torn down fully, back to Unregistered, as the default strategy's logoff does.
                    this._pbxStartManager.StopPbx(tearDown: true);
                }

                // Runs before the services step, so the integration manager is told about the
                // logoff even if that step later times out.
                this.SymphonyIntegrationManager.OnLogOff();

                // Started without an await so it can race the shared timeout task.
                var stepLogoff = this._stepLogoffStep.StartAsync(isShutDown);

                // Whichever task finishes first ends the wait. The step task is not cancelled when
                // the timeout wins.
                await this._taskFactory.WhenAny(stepLogoff, timeoutTask);

                // A step that finishes in time has its result logged.
                if (stepLogoff.IsCompleted)
                {
                    LoginManager.LogMessage(this._logService, stepLogoff.Result, "Logoff Services");
                }
                else
                {
                    this._logService.Error("Logoff Services step timed out");
                    // A timeout returns at once. The user logoff, the connection provider logoff
                    // and the NotLoggedIn state are all skipped.
                    return LogOffResult.TimedOut;
                }
            }

            // The user logoff runs only when the REST login flag is set. logoutRest is passed
            // through to the step.
            if (this.LoginStateContext.LoginStatus.HasFlag(LoginStatus.LoggedInRest))
            {
                // Started without an await, like the services step, so it can race the same
                // timeout task, whose remaining time may be short.
                var step5 = this._userLogoffStep.StartAsync(logoutRest);

                // Any time the earlier services step used has already come off the 60 seconds
                // available here.
                await this._taskFactory.WhenAny(step5, timeoutTask);

                if (step5.IsCompleted)
                {
                    LoginManager.LogMessage(this._logService, step5.Result, "Logoff User");
                }
                else
                {
                    this._logService.Error("Logoff Services step timed out");
                    return LogOffResult.TimedOut;
                }
            }

            // Reached only when neither timed wait expired.
            this._connectionProvider.LogOff();

            watch.Stop();
            var elapsedMs = watch.ElapsedMilliseconds;

            // Reset to NotLoggedIn and LoggedOff only when logoff has fully completed.
            this.LoginStateContextPublisher.WithBuilder()
                .Publish(LoginProgressState.NotLoggedIn)
                .Publish(LoginStatus.LoggedOff, false)
                .PublishAll();

            // Covers the whole run from the start of the method, including both timed waits.
            this._logService.Info($"Logoff took {elapsedMs}ms");

            return LogOffResult.Completed;
        }

        /// <summary>
        /// Builds every login and logoff step from the shared service instances. Calling it again
        /// replaces all the steps with new instances.
        /// </summary>
        private void InitializeSteps()
        {
            // DevAutoLogin is read once, here. Without it the Symphony login step is used; with it
            // the generic UserLoginStep is used, and Login passes it the configured user name and
            // password.
            if (!this._applicationSettingsCacheService.LoginSettings.DevAutoLogin)
            {
                this._userSymphonyLoginStep = new UserSymphonyLoginStep(
                    this._logService,
                    this._logFileUploadService,
                    this._protobufService,
                    this._applicationSettingsCacheService,
                    this._userInfoCacheService,
                    this._networkConnectivityService,
                    this._databaseQueueManager,
                    this._recordingQueueDatabaseManager,
                    this._dialogService,
                    this._taskFactory,
                    this._logonLogoffServiceApi,
                    this._restCallService,
                    this._applicationParameters,
                    this._appSettingsService,
                    this._ipMonitor,
                    this._aesUtilities,
                    this._loginDataManager,
                    this._refreshLoginService,
                    this.SymphonyIntegrationManager,
                    this._assemblyService,
                    this._vdiModeService,
                    this._accessTokenManager);
            }
            else
            {
                this._userSymphonyLoginStep = new UserLoginStep(
                    this._logService,
                    this._logFileUploadService,
                    this._applicationSettingsCacheService,
                    this._userInfoCacheService,
                    this._networkConnectivityService,
                    this._databaseQueueManager,
                    this._recordingQueueDatabaseManager,
                    this._dialogService,
                    this._taskFactory,
                    this._logonLogoffServiceApi,
                    this._restCallService,
                    this._applicationParameters,
                    this._appSettingsService,
                    this._ipMonitor,
                    this._connectionProvider,
                    this._protobufService,
                    this._aesUtilities,
                    this._loginDataManager,
                    this._refreshLoginService,
                    this._assemblyService,
                    this._vdiModeService,
                    this._accessTokenManager);
            }

            // Receives the product-type list along with the caches that the preference step fills.
            this._loadUserPrefStep = new LoadUserPrefStep(
                this._logService,
                this._logFileUploadService,
                this._userInfoCacheService,
                this._userPreferenceCacheService,
                this._applicationParameters,
                this._taskFactory,
                this._logonLogoffServiceApi,
                this._deviceExclusivityService,
                this._ringdownAttributeService,
                this._callHistoryService,
                this._extensionService,
                this._contactsRepository,
                this._protobufService,
                this._paginationService,
                this._cdtExtensionService,
                this._buttonBoardPreferenceCacheService,
                this._extensionInfoCacheService,
                this._dynamicIntercomService,
                this._loginDataManager,
                this._applicationSettingsCacheService,
                this._productTypes,
                this._dynamicIntercomUserService,
                this._dynamicNeighborService,
                this._vdiModeService,
                this._traderProductTypeService,
                this._connectionCountController);

            // The audio engine step gets only the gateway, timer, cache and factory services it
            // needs.
            this._startAudioEngineStep = new StartAudioEngineStep(
                this._gatewayService,
                this._waveFileExpiringTimer,
                this._userInfoCacheService,
                this._taskFactory,
                this._eventGatewayFactory,
                this._vdiModeService,
                this._dynamicNeighborService);

            // The button step holds the largest share of services, including the dispatcher and
            // compliance manager.
            this._loadButtonStep = new LoadButtonsStep(
                this._logService,
                this._userPreferenceCacheService,
                this._gatewayService,
                this._sfuService,
                this._userInfoCacheService,
                this._audioService,
                this._logonLogoffServiceApi,
                this._eventAggregator,
                this._taskFactory,
                this._refreshLoginService,
                this._audioDeviceManager,
                this._dynamicIntercomUserService,
                this._speedDialExtensionManagerFactory,
                this._cloudHubService,
                this._cloudHubSettingsService,
                this._activityRecordStringService,
                this._soundPlayer,
                this._recordingLocationService,
                this._voiceRecordingService,
                this._functionKeyService,
                this._vdiModeService,
                this._logOffScheduler,
                this._audioProfileService,
                this._mediaLogService,
                this._callRecordManager,
                this._sanitiseCallRecordService,
                this._dynamicNeighborService,
                this._applicationSettingsCacheService,
                this._dispatcherProvider,
                this._remoteControllerManager,
                this._complianceManager,
                this._applicationSizeService);

            // The services logoff step, run by LogOff when the LoggedIn flag is set and raced
            // against the shared timeout.
            this._stepLogoffStep = new LogoffStep(
                this._taskFactory,
                this._logonLogoffServiceApi,
                this._softLoginService,
                this._warningToneService,
                this._refreshLoginService,
                this._soundPlayer,
                this._buttonBoardService,
                this._broadcastService,
                this._transcriptionService,
                this._buttonBoardPresenter,
                this._callHistoryService,
                this._audioDeviceManager,
                this._intercomService,
                this._deviceExclusivityService,
                this._ipMonitor,
                this._dynamicIntercomUserService,
                this._paginationService,
                this._notificationService,
                this._speedDialExtensionManagerFactory,
                this._waveFileExpiringTimer,
                this._cdtExtensionService,
                this._cloudDialToneActivityRecordService,
                this._intercomActivityRecordService,
                this._buttonStore,
                this._recordingStatusService,
                this._recordingLocationService,
                this._functionKeyService,
                this._logOffScheduler,
                this._voiceRecordingService,
                this._audioProfileService,
                this._mediaLogService,
                this._traderProductTypeService,
                this._logService,
                this._remoteControllerManager);

            // Uses the same gateway and SFU services as the button step, which set up what this
            // step takes down.
            this._gatewayLogoffStep = new GatewayLogoffStep(this._gatewayService, this._sfuService);

            // Holds the connection provider and access token manager used to end the REST session.
            this._userLogoffStep = new UserLogoffStep(
                this._logService,
                this._logFileUploadService,
                this._restCallService,
                this._userInfoCacheService,
                this._callRecordNotificationService,
                this._loginDataManager,
                this._connectionProvider,
                this._dynamicNeighborService,
                this._accessTokenManager,
                this._logonLogoffServiceApi);

            // Used by LogOff for the first teardown step, which shares the gateway service with
            // the gateway logoff step.
            this._cloudHubLogoffStep = new CloudHubLogoffStep(this._cloudHubService, this._gatewayService, this._logService);
        }
    }
}
