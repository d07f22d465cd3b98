/*
 * Runs the default sign-in and sign-out sequence by driving a fixed chain of step objects against
 * one shared login state context. InitializeAsync can first get an SSO token through an
 * identity-provider step, then builds every login and logoff step from the injected services.
 * TryLogin loops over Login, which runs user sign-in, preference loading, audio engine start, turn
 * probing and button loading in that order. Login stops at the first step that fails or is
 * cancelled. Progress, status and messages go out through a publisher bound to the context. LogOff
 * undoes the login step by step, choosing what to run from the LoginStatus flags set on the
 * context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using C9CallTypes.AudioBroadcast.Contracts;
using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Intercom.Contracts.ActivityRecord;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.RingDown.Contracts;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9ButtonBoard.Services.ButtonBoardConfiguration;
using C9CloudHub.Contracts.Services;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Authentication;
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
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Compliance;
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
using QuabeVia;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.Authentication.LoginServices.LogoffSteps;
using QuabeVia.Components.CloudSFU;
using QuabeVia.Components.Neighbor;
using QuabeVia.Components.Transcription;
using QuabeVia.Components.VoiceRecording;
using QuabeVia.Components.ApiAnalytics;
using IIntercomActivityRecordService = C9CallTypes.Intercom.Contracts.ActivityRecord.IIntercomActivityRecordService;
using QuabeVia.Components.ExtensionAppearances;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;

namespace QuabeVia.Components.Authentication.LoginServices.Strategy
{
    /// <summary>
    /// Accepts only logins that CanHandleLogin allows. State that lasts between calls is kept in
    /// two places: the base class's LoginStateContext and the step fields built by InitializeSteps.
    /// </summary>
    public class LoginStrategyDefault : LoginStrategyBase<IDefaultLoginStateContext>
    {
        /// <summary>
        /// Services injected by the constructor. Many are kept only to be passed to the step
        /// constructors in InitializeSteps. A few, such as the log service, settings cache, user
        /// preferences, dispatcher, task factory, login data manager, access token manager and
        /// connection provider, are also used directly in this class.
        /// </summary>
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
        private readonly IRestCallService _restCallService;
        private readonly IApplicationParameters _applicationParameters;
        private readonly IGatewayService _gatewayService;
        private readonly ISfuService _sfuService;
        private readonly ILogonLogoffServiceApi _logonLogoffServiceApi;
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
        /// <summary>
        /// Two IActivityRecordStringService instances are held. This one goes to
        /// ComplianceLogoffStep, and _activityRecordStringService goes to LoadButtonsStep.
        /// </summary>
        private readonly IActivityRecordStringService _webActivityRecordStringService;
        private readonly ICallRecordManager _callRecordManager;
        private readonly ISanitiseCallRecordService _sanitiseCallRecordService;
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
        private readonly ICdtManager _cdtManager;
        /// <summary>
        /// The field is declared as the interface, but the constructor takes the concrete
        /// ButtonBoardPreferenceCacheService. The container must therefore be able to supply that
        /// class itself.
        /// </summary>
        private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly IAesUtilities _aesUtilities;
        private readonly ICloudHubService _cloudHubService;
        private readonly ICloudHubSettingsService _cloudHubSettingsService;
        private readonly ICloudDialToneActivityRecordService _cloudDialToneActivityRecordService;
        private readonly IIntercomActivityRecordService _intercomActivityRecordService;
        private readonly IButtonStore _buttonStore;
        private readonly IEventGatewayFactory _eventGatewayFactory;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IActivityRecordStringService _activityRecordStringService;
        private readonly IRecordingStatusService _recordingStatusService;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly IVoiceRecordingService _voiceRecordingService;
        private readonly ILoginDataManager _loginDataManager;
        private readonly IContainerProvider _containerProvider;
        private readonly IAssemblyService _assemblyService;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly IAudioProfileService _audioProfileService;
        private readonly IApplicationSizeService _applicationSizeService;

        /// <summary>
        /// These step fields are null until InitializeSteps runs, so Login and LogOff depend on a
        /// prior successful InitializeAsync. Each successful InitializeAsync replaces all of them
        /// with new instances.
        /// </summary>
        private UserLoginStep _userLoginStep;
        private LoadUserPrefStep _loadUserPrefStep;
        private StartAudioEngineStep _startAudioEngineStep;
        private TurnProbingStep _turnProbingStep;
        private LoadButtonsStep _loadButtonStep;
        private LogoffStep _stepLogoffStep;
        private GatewayLogoffStep _gatewayLogoffStep;
        private CloudHubLogoffStep _cloudHubLogoffStep;
        private ComplianceLogoffStep _complianceLogoffStep;
        private UserLogoffStep _userLogoffStep;
        private UserSsoLoginStep _userSsoLoginStep;
        /// <summary>
        /// A fixed list of four product types, built in the constructor and passed only to
        /// LoadUserPrefStep.
        /// </summary>
        private readonly List<ProductType> _productTypes;
        private readonly IVdiModeService _vdiModeService;
        private readonly ILogOffScheduler _logOffScheduler;
        private readonly IMediaLogService _mediaLogService;
        private readonly IAccessTokenManager _accessTokenManager;
        private readonly ITraderProductTypeService _traderProductTypeService;
        private readonly IConnectionCountController _connectionCountController;
        private readonly IRecordingIndicatorService _recordingIndicatorService;
        private readonly IRemoteControllerManager _remoteControllerManager;
        private readonly IComplianceManager _complianceManager;

        /// <summary>
        /// Only stores services and creates the state context and publisher here. The steps are
        /// built later, in InitializeAsync.
        /// </summary>
        public LoginStrategyDefault(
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
            IRestCallService restCallService,
            IApplicationParameters applicationParameters,
            IGatewayService gatewayService,
            ISfuService sfuService,
            ILogonLogoffServiceApi logonLogoffServiceApi,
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
            IContainerProvider containerProvider,
            ILoginDataManager loginDataManager,
            IAssemblyService assemblyService, 
            IFunctionKeyService functionKeyService, 
            IVdiModeService vdiModeService, 
            ILogOffScheduler logOffScheduler, 
            IMediaLogService mediaLogService, 
            IAudioProfileService audioProfileService, 
            IAccessTokenManager accessTokenManager,
            ICallRecordManager callRecordManager,
            ISanitiseCallRecordService sanitiseCallRecordService,
            ITraderProductTypeService traderProductTypeService,
            IConnectionCountController connectionCountController,
            IRecordingIndicatorService recordingIndicatorService,
            IRemoteControllerManager remoteControllerManager,
            IComplianceManager complianceManager,
            IApplicationSizeService applicationSizeService)
        {
            _logService = logService;
            _logFileUploadService = logFileUploadService;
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
            _applicationParameters = applicationParameters;
            _gatewayService = gatewayService;
            _sfuService = sfuService;
            _logonLogoffServiceApi = logonLogoffServiceApi;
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
            _webActivityRecordStringService = webActivityRecordStringService;
            _buttonBoardPresenter = buttonBoardPresenter;
            _callHistoryService = callHistoryService;
            _appSettingsService = appSettingsService;
            _pbxStartManager = pbxStartManager;
            _audioDeviceManager = audioDeviceManager;
            _intercomService = intercomService;
            _deviceExclusivityService = deviceExclusivityService;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _dynamicNeighborService = dynamicNeighborService;
            _ringdownAttributeService = ringdownAttributeService;
            _connectionProvider = connectionProvider;
            _paginationService = paginationService;
            _notificationService = notificationService;
            _extensionService = extensionService;
            _contactsRepository = contactsRepository;
            _protobufService = protobufService;
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            _callRecordUploadRetryService = callRecordUploadRetryService;
            _callRecordNotificationService = callRecordNotificationService;
            _cdtExtensionService = cdtExtensionService;
            _buttonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
            _extensionInfoCacheService = extensionInfoCacheService;
            _aesUtilities = aesUtilities;
            _cloudHubService = cloudHubService;
            _cloudHubSettingsService = cloudHubSettingsService;
            _cloudDialToneActivityRecordService = cloudDialToneActivityRecordService;
            _intercomActivityRecordService = intercomActivityRecordService;
            _buttonStore = buttonStore;
            _eventGatewayFactory = eventGatewayFactory;
            _dynamicIntercomService = dynamicIntercomService;
            _activityRecordStringService = activityRecordStringService;
            _recordingStatusService = recordingStatusService;
            _recordingLocationService = recordingLocationService;
            _voiceRecordingService = voiceRecordingService;
            _loginDataManager = loginDataManager;
            _containerProvider = containerProvider;
            _assemblyService = assemblyService;
            _functionKeyService = functionKeyService;
            _vdiModeService = vdiModeService;
            _logOffScheduler = logOffScheduler;
            _mediaLogService = mediaLogService;
            _connectionCountController = connectionCountController;
            _recordingIndicatorService = recordingIndicatorService;
            _remoteControllerManager = remoteControllerManager;
            _complianceManager = complianceManager;
            _applicationSizeService = applicationSizeService;

            // One context is created per strategy instance and outlives repeated InitializeAsync
            // and TryLogin calls. Values such as SsoToken therefore carry over from one attempt to
            // the next.
            LoginStateContext = new DefaultLoginStateContext(
                applicationParameters,
                applicationSettingsCacheService);

            LoginStateContextPublisher = new LoginStateContextPublisher();

            // SetStateTracker links the publisher to the same context that the rest of this class
            // reads its state from.
            LoginStateContextPublisher.SetStateTracker(LoginStateContext);

            _productTypes = new List<ProductType>
            {
                ProductType.Sales,
                ProductType.Trader,
                ProductType.Admin,
                ProductType.Breeze
            };

            _audioProfileService = audioProfileService;
            _accessTokenManager = accessTokenManager;
            _traderProductTypeService = traderProductTypeService;
            _callRecordManager = callRecordManager;
            _sanitiseCallRecordService = sanitiseCallRecordService;
        }

        /// <summary>
        /// Makes sure an SSO token exists for an external login. If a token is already stored, it
        /// returns true without contacting the provider. Otherwise it runs the provider step and
        /// stores that step's Data as the token. It returns false, after publishing the step's
        /// failure reason, when that step does not succeed.
        /// </summary>
        private async Task<bool> IsExternalLoginOk(LoginManager loginManager, CancellationTokenSource cancellationTokenSource)
        {
            if (!string.IsNullOrEmpty(LoginStateContext.SsoToken))
            {
                return true;
            }

            // Username and password login is switched off while the provider step runs. On success
            // InitializeAsync recomputes this flag; on failure it stays false.
            LoginStateContext.AllowUsernamePasswordLogin = false;
            LoginStateContextPublisher
            .WithBuilder()
            .Publish(LoginProgressState.LoggingIn)
            .Publish(LoginStatus.LoggedOff)
            .PublishAll();

            var idpStepResult = await _logonLogoffServiceApi.SpInitiatedLoginStep(
                loginManager.LoginType,
                cancellationTokenSource,
                _logService,
                _applicationSettingsCacheService,
                _connectionProvider,
                _taskFactory,
                _containerProvider,
                LoginStateContextPublisher);
            // NotLoggedIn is published whatever the outcome. TryLogin publishes LoggingIn again
            // when the real attempt starts.
            LoginStateContextPublisher.Publish(LoginProgressState.NotLoggedIn);
            LoginManager.LogMessage(_logService, idpStepResult, "IDP step 0");
            if (idpStepResult.ResultCode != LoginStepResultCode.Success)
            {
                LoginStateContextPublisher.Publish(idpStepResult.FailedReason, true);
                return false;
            }
            // Storing the token means later InitializeAsync calls skip the provider step, and
            // Login picks the SSO login step. CalculateCanAutoLogin is then rerun on the updated
            // context.
            LoginStateContext.SsoToken = idpStepResult.Data;
            LoginStateContext.CalculateCanAutoLogin();
            return true;
        }

        public override bool CanHandleLogin(LoginParameters parameters)
        {
            // Accepts only parameters whose SymphonyHost is null or empty; any non-empty host
            // makes this strategy decline the login.
            return string.IsNullOrEmpty(parameters.SymphonyHost);
        }

        public override async Task<bool> InitializeAsync(LoginManager loginManager, CancellationTokenSource cancellationTokenSource)
        {
            // Only external logins need the provider step. For other logins, or when a token
            // already exists, setup goes straight on to building the steps.
            if ((loginManager.IsLoginExternal) && !await IsExternalLoginOk(loginManager, cancellationTokenSource))
            {
                return false;
            }
            // Example: an external login that obtained a token leaves AllowUsernamePasswordLogin
            // false, while a login with no token sets it true.
            LoginStateContext.AllowUsernamePasswordLogin = string.IsNullOrEmpty(LoginStateContext.SsoToken);
            // The steps are built here rather than in the constructor, so every successful
            // InitializeAsync yields fresh step instances.
            InitializeSteps();
            return true;
        }

        /// <summary>
        /// Repeats Login until one of four things happens: it succeeds, retry rules stop it,
        /// RequestRelogin is set, or the retry delay is cancelled. It returns true only on success.
        /// Every other exit ends by publishing NotLoggedIn and calling InvokeRelogin with the
        /// manager's cancel reason.
        /// </summary>
        public override async Task<bool> TryLogin(LoginManager loginManager, string message, bool allowRetry, CancellationTokenSource cancellationTokenSource)
        {
            while (true)
            {
                // Cached data is used only when all of these hold: no local cache error is
                // recorded, cache loading is not disabled, and either the settings ask for cached
                // data or an earlier failed attempt set ActivateCacheLogin. The value is
                // recomputed on every pass, so setting ActivateCacheLogin switches the next pass
                // to cached data.
                var loadCacheData = !_loginDataManager.LocalCacheDataError &&
                                    !_applicationSettingsCacheService.DisableLocalCacheLoad &&
                                    (_applicationSettingsCacheService.ApplicationParameters.UseLocalCachedData ||
                                    _loginDataManager.ActivateCacheLogin);

                // PendingLoginLogout stays set for the whole attempt. Within this method it is
                // cleared only on the success path.
                _accessTokenManager.PendingLoginLogout = true;
                LoginStateContextPublisher
                    .WithBuilder()
                    .Publish(LoginProgressState.LoggingIn)
                    .Publish(LoginStatus.LoggedOff)
                    .Publish(string.Empty)
                    .PublishAll();

                var result = await Login(loginManager, loadCacheData, cancellationTokenSource);
                // The attempt's status code is recorded whether the attempt succeeded or failed.
                _loginDataManager.PreviousFailureStatusCode = result.StatusCode;
                if (result.ResultCode == LoginStepResultCode.Success)
                {
                    // A successful cached login marks LoggedInWithCachedData. A successful online
                    // login leaves that flag untouched.
                    if (loadCacheData)
                    {
                        _logService.Info("User logged in with previously cached data");
                        _loginDataManager.LocalCacheDataError = false;
                        _loginDataManager.LoggedInWithCachedData = true;
                    }
                    LoginStateContextPublisher
                    .WithBuilder()
                    .Publish(LoginProgressState.LoggedIn)
                    .Publish(string.Empty)
                    .PublishAll();

                    _accessTokenManager.PendingLoginLogout = false;

                    // The loopback test is awaited before the PBX start is queued and before true
                    // is returned.
                    await loginManager.DoLoopbackTest();
                    // The PBX starts only when the user's dial tone product is Pbx and ForceCdt is
                    // not set. The start is queued on the dispatcher with BeginInvoke and not
                    // awaited, so TryLogin returns without waiting for it.
                    if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx && !_applicationSettingsCacheService.ApplicationParameters.ForceCdt)
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => _pbxStartManager.StartPbxAsync()));
                    }

                    return true;
                }

                // A cancelled attempt shows the manager's cancel reason instead of the step's
                // failure reason.
                LoginStateContextPublisher.Publish(
                result.ResultCode == LoginStepResultCode.Cancelled ? loginManager.CancelReason : result.FailedReason,
                true);

                // Retrying with the cache is dropped once a local cache error has been recorded.
                result.RetryWithCache = result.RetryWithCache && !_loginDataManager.LocalCacheDataError;

                // This line only acts after an attempt that did not use the cache. Example: an
                // online attempt fails with RetryWithCache true and no cache error.
                // ActivateCacheLogin then becomes true, so the next pass computes loadCacheData as
                // true unless cache loading is disabled.
                if (!loadCacheData && result.ResultCode != LoginStepResultCode.Success && result.RetryWithCache)
                    _loginDataManager.ActivateCacheLogin = true;

                // When RequestRelogin is set, the loop exits before DoLogout and without retrying,
                // going straight to the NotLoggedIn publish and InvokeRelogin below.
                if (RequestRelogin)
                {
                    break;
                }

                // Every failed attempt that does not request a relogin is logged out before the
                // retry decision is made.
                await loginManager.DoLogout(message);

                // A retry needs both a retry flag on the result and allowRetry from the caller.
                // Cache retries wait CachedLoginWaitTime and other retries wait LoginWaitTime.
                // Both waits can be cancelled through the token.
                if ((result.Retry || result.RetryWithCache) && allowRetry)
                {
                    // The progress state returns to LoggingIn for the length of the retry delay.
                    LoginStateContextPublisher.Publish(LoginProgressState.LoggingIn);
                    try
                    {
                        if (result.RetryWithCache)
                        {
                            await _taskFactory.Delay(loginManager.CachedLoginWaitTime, cancellationTokenSource.Token);
                        }
                        else
                        {
                            await _taskFactory.Delay(loginManager.LoginWaitTime, cancellationTokenSource.Token);
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        // Cancelling during the wait ends the loop. It first publishes NotLoggedIn
                        // with the cancel reason, then the common failure tail runs.
                        LoginStateContextPublisher
                            .WithBuilder()
                            .Publish(LoginProgressState.NotLoggedIn)
                            .Publish(loginManager.CancelReason, true)
                            .PublishAll();
                        break;
                    }
                    continue;
                }

                // String.Equals here is an exact, case-sensitive match, so only a display message
                // of precisely this text gets the forgot-password hint and the highlight.
                if (String.Equals(LoginStateContext.DisplayMessage, "Invalid Credentials"))
                {
                    LoginStateContextPublisher.Publish(LoginStateContext.DisplayMessage + Environment.NewLine + "If you need help, click Forgot Password above", true);
                    loginManager.HighlightForgotPassword = true;
                }
                break;
            }

            // Every non-successful exit from the loop ends up here.
            LoginStateContextPublisher.Publish(LoginProgressState.NotLoggedIn);
            InvokeRelogin(_eventAggregator, loginManager.CancelReason);
            return false;
        }

        /// <summary>
        /// Runs the login steps in a fixed order and returns the first non-successful step result
        /// unchanged. TryLogin can then read its Retry, RetryWithCache, FailedReason and
        /// StatusCode. Cancellation is checked between steps and reported as a Cancelled result.
        /// </summary>
        private async Task<LoginStepResult> Login(LoginManager loginManager, bool loadCacheData, CancellationTokenSource cancellationTokenSource)
        {
            // Clears the displayed message before the steps publish their own progress.
            LoginStateContextPublisher.Publish(string.Empty);
            if (cancellationTokenSource.IsCancellationRequested)
            {
                return new LoginStepResult<UserInfo>
                {
                    ResultCode = LoginStepResultCode.Cancelled
                };
            }

            LoginStepResult<UserInfo> userInfoResult;

            // An empty SSO token selects the username and password step; any token selects the SSO
            // step. Both steps receive the same arguments, including the credentials and the
            // token.
            if (string.IsNullOrEmpty(LoginStateContext.SsoToken))
            {
                userInfoResult = await _userLoginStep.StartAsync<UserInfo>(
                    loadCacheData,
                    loginManager.LoginWaitTime,
                    LoginStateContextPublisher,
                    cancellationTokenSource,
                    LoginStateContext.UserName,
                    LoginStateContext.Password,
                    LoginStateContext.SsoToken,
                    LoginStateContext.SavePassword);
            }
            else
            {
                userInfoResult = await _userSsoLoginStep.StartAsync<UserInfo>(
                    loadCacheData,
                    loginManager.LoginWaitTime,
                    LoginStateContextPublisher,
                    cancellationTokenSource,
                    LoginStateContext.UserName,
                    LoginStateContext.Password,
                    LoginStateContext.SsoToken,
                    LoginStateContext.SavePassword);
            }

            LoginManager.LogMessage(_logService, userInfoResult, "Login Step 1");

            if (userInfoResult.ResultCode != LoginStepResultCode.Success)
            {
                return userInfoResult;
            }

            var userInfo = userInfoResult.Data;

            // A token returned by the user step replaces the stored one. A null token leaves the
            // existing value in place.
            LoginStateContext.SsoToken = userInfo.LoginInfo.SsoToken ?? LoginStateContext.SsoToken;

            if (cancellationTokenSource.IsCancellationRequested)
            {
                return new LoginStepResult<UserInfo>
                {
                    ResultCode = LoginStepResultCode.Cancelled
                };
            }

            // The preferences step uses a fixed 30-second wait instead of the manager's
            // LoginWaitTime. It takes the user info returned by the first step.
            var userPreferenceResult = await _loadUserPrefStep.StartAsync<UserInfo>(
                loadCacheData,
                TimeSpan.FromSeconds(30),
                LoginStateContextPublisher,
                cancellationTokenSource,
                userInfo);
            LoginManager.LogMessage(_logService, userPreferenceResult, "Login Step 2");

            if (userPreferenceResult.ResultCode != LoginStepResultCode.Success)
            {
                return userPreferenceResult;
            }

            if (cancellationTokenSource.IsCancellationRequested || cancellationTokenSource.IsCancellationRequested)
            {
                return new LoginStepResult<UserInfo>
                {
                    ResultCode = LoginStepResultCode.Cancelled
                };
            }

            // The audio engine starts only after preferences have loaded; a failure here ends the
            // login.
            var startAudioEngineResult = await _startAudioEngineStep.StartAsync<object>(
                loadCacheData,
                loginManager.LoginWaitTime,
                LoginStateContextPublisher,
                cancellationTokenSource);
            LoginManager.LogMessage(_logService, startAudioEngineResult, "Login Step 3");

            if (startAudioEngineResult.ResultCode != LoginStepResultCode.Success)
            {
                return startAudioEngineResult;
            }

            // A failed turn probing step ends the login before proxy changes are locked.
            var turnProbingResult = await _turnProbingStep.StartAsync<object>(
                loadCacheData,
                loginManager.LoginWaitTime,
                LoginStateContextPublisher,
                cancellationTokenSource);
            if (turnProbingResult.ResultCode != LoginStepResultCode.Success)
            {
                return turnProbingResult;
            }

            // Proxy changes are turned off once probing succeeds and before the cancellation
            // check. A cancel at this point therefore still leaves CanChangeProxy false.
            _connectionProvider.CanChangeProxy = false;
            if (cancellationTokenSource.IsCancellationRequested)
            {
                return new LoginStepResult<UserInfo>
                {
                    ResultCode = LoginStepResultCode.Cancelled
                };
            }

            // Button loading is the last step; when it succeeds, the login is complete.
            var loadButtonResult = await _loadButtonStep.StartAsync<object>(
                loadCacheData,
                loginManager.LoginWaitTime,
                LoginStateContextPublisher,
                cancellationTokenSource);
            LoginManager.LogMessage(_logService, loadButtonResult, "Login Step 4");

            if (loadButtonResult.ResultCode != LoginStepResultCode.Success)
            {
                return loadButtonResult;
            }

            // The success result carries only the status code from the user login step. TryLogin
            // stores that code as PreviousFailureStatusCode.
            return new LoginStepResult<UserInfo>
            {
                ResultCode = LoginStepResultCode.Success,
                StatusCode = userInfoResult.StatusCode
            };
        }

        /// <summary>
        /// Undoes a login according to the LoginStatus flags, in this order: cloud hub and gateway,
        /// then logoff services and compliance while LoggedIn, then the user session while
        /// LoggedInRest, then all connections. It returns NotRan when called off the UI thread or
        /// when it cancels a login in progress. It returns TimedOut when a guarded step overruns,
        /// and Completed otherwise.
        /// </summary>
        public override async Task<LogOffResult> LogOff(LoginManager loginManager, bool isShutDown, string message, bool logoutRest, bool tryCancel = false)
        {
            var timeoutTask = _taskFactory.Delay(TimeSpan.FromSeconds(30));
            var watch = Stopwatch.StartNew();

            // Logoff must start on the dispatcher's thread. On any other thread nothing is done
            // and NotRan is returned.
            if (!_dispatcherProvider.Dispatcher.CheckAccess())
            {
                _logService.Error("Logoff must be started from UI thread");
                return LogOffResult.NotRan;
            }

            // A logoff request marked tryCancel that arrives during LoggingIn cancels that login,
            // if the context allows it, and returns NotRan. If cancelling is not allowed, the
            // request falls through to a normal logoff.
            if (tryCancel &&
                LoginStateContext.LoginProgressState == LoginProgressState.LoggingIn)
            {
                _logService.Error("Logout requested more than once. Abandoning.");

                if (LoginStateContext.CanCancel)
                {
                    loginManager.Cancel(message);
                    return LogOffResult.NotRan;
                }
            }

            // Each block is chosen by its own LoginStatus flag, so a partial login undoes only
            // what it reached. For example, with LoggedInRest alone, everything up to the user
            // logoff is skipped.
            if (LoginStateContext.LoginStatus.HasFlag(LoginStatus.LoggedIn))
            {
                // The cloud hub and gateway logoffs are not raced against a timer. The timer used
                // for the guarded waits is created after them.
                var step1Result = await _cloudHubLogoffStep.StartAsync(isShutDown);
                LoginManager.LogMessage(_logService, step1Result, "Logoff Cloud hub");
            }

            if (LoginStateContext.LoginStatus.HasFlag(LoginStatus.LoggedInGateway))
            {
                // The gateway logoff is synchronous and runs even when LoggedIn is not set.
                var step1Result = _gatewayLogoffStep.Logoff();
                LoginManager.LogMessage(_logService, step1Result, "Logoff Gateway");
            }

            // One 60-second timer is shared by both guarded waits below. The services logoff and
            // the user logoff must finish within that minute together, and time spent stopping the
            // PBX also counts against it.
            timeoutTask = _taskFactory.Delay(TimeSpan.FromSeconds(60));

            LoginStateContextPublisher.Publish(LoginProgressState.LoggingOut);

            // Do the logoff services if needed
            if (LoginStateContext.LoginStatus.HasFlag(LoginStatus.LoggedIn))
            {

                // The PBX is stopped before the services logoff. OnApplicationShutDown is also
                // called, but only when the application is shutting down.
                if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
                {
                    _pbxStartManager.StopPbx(true);
                    if (isShutDown)
                    {
                        _pbxStartManager.OnApplicationShutDown();
                    }
                }

                var logoffStep = _stepLogoffStep.StartAsync(isShutDown);
                // WhenAny returns when either task finishes, and IsCompleted on the step tells a
                // timeout apart from completion. On timeout the method returns at once, skipping
                // compliance, user logoff, closing connections and the final NotLoggedIn publish.
                await _taskFactory.WhenAny(logoffStep, timeoutTask);
                if (logoffStep.IsCompleted)
                {
                    LoginManager.LogMessage(_logService, logoffStep.Result, "Logoff Services");
                }
                else
                {
                    _logService.Error("Logoff Services step timed out");
                    return LogOffResult.TimedOut;
                }


                var step5Result = await _complianceLogoffStep.StartAsync(isShutDown);
                LoginManager.LogMessage(_logService, step5Result, "Compliance");
            }

            // Then do the logoff of the user info if needed
            if (LoginStateContext.LoginStatus.HasFlag(LoginStatus.LoggedInRest))
            {
                // logoutRest is passed through to the user logoff step.
                var logoffStep = _userLogoffStep.StartAsync(logoutRest);
                // A timeout here also returns before connections are closed and before LoggedOff
                // is published.
                await _taskFactory.WhenAny(logoffStep, timeoutTask);
                if (logoffStep.IsCompleted)
                {
                    LoginManager.LogMessage(_logService, logoffStep.Result, "Logoff User");
                }
                else
                {
                    _logService.Error("Logoff Services step timed out");
                    return LogOffResult.TimedOut;
                }
            }

            // Close all connections
            _connectionProvider.LogOff();

            watch.Stop();
            var elapsedMs = watch.ElapsedMilliseconds;
            // Only the completed path publishes NotLoggedIn and LoggedOff, and it does so after
            // the connections are closed. The logged elapsed time covers the whole method.
            LoginStateContextPublisher
               .WithBuilder()
               .Publish(LoginProgressState.NotLoggedIn)
               .Publish(LoginStatus.LoggedOff)
               .PublishAll();

            _logService.Info($"Logoff took {elapsedMs}ms");
            return LogOffResult.Completed;
        }

        /// <summary>
        /// Builds every login and logoff step afresh from the injected services. TryLogin and
        /// LogOff use these fields, so this must run before them. The steps share the same service
        /// instances, so state held in a service is visible to every step that holds it.
        /// </summary>
        private void InitializeSteps()
        {
            _userLoginStep = new UserLoginStep(
                _logService,
                _logFileUploadService,
                _applicationSettingsCacheService,
                _userInfoCacheService,
                _networkConnectivityService,
                _databaseQueueManager,
                _recordingQueueDatabaseManager,
                _dialogService,
                _taskFactory,
                _logonLogoffServiceApi,
                _restCallService,
                _applicationParameters,
                _appSettingsService,
                _ipMonitor,
                _connectionProvider,
                _protobufService,
                _aesUtilities,
                _loginDataManager,
                _refreshLoginService,
                _assemblyService,
                _vdiModeService,
                _accessTokenManager);

            // The SSO step takes the same services as the credentials step, except for the
            // connection provider.
            _userSsoLoginStep = new UserSsoLoginStep(
                _logService,
                _logFileUploadService,
                _applicationSettingsCacheService,
                _userInfoCacheService,
                _networkConnectivityService,
                _databaseQueueManager,
                _recordingQueueDatabaseManager,
                _dialogService,
                _taskFactory,
                _logonLogoffServiceApi,
                _restCallService,
                _applicationParameters,
                _appSettingsService,
                _ipMonitor,
                _protobufService,
                _aesUtilities,
                _loginDataManager,
                _refreshLoginService,
                _assemblyService,
                _vdiModeService,
                _accessTokenManager);

            _loadUserPrefStep = new LoadUserPrefStep(
                _logService,
                _logFileUploadService,
                _userInfoCacheService,
                _userPreferenceCacheService,
                _applicationParameters,
                _taskFactory,
                _logonLogoffServiceApi,
                _deviceExclusivityService,
                _ringdownAttributeService,
                _callHistoryService,
                _extensionService,
                _contactsRepository,
                _protobufService,
                _paginationService,
                _cdtExtensionService,
                _buttonBoardPreferenceCacheService,
                _extensionInfoCacheService,
                _dynamicIntercomService,
                _loginDataManager,
                _applicationSettingsCacheService,
                _productTypes,
                _dynamicIntercomUserService,
                _dynamicNeighborService,
                _vdiModeService,
                _traderProductTypeService,
                _connectionCountController);

            _startAudioEngineStep = new StartAudioEngineStep(
                _gatewayService,
                _waveFileExpiringTimer,
                _userInfoCacheService,
                _taskFactory,
                _eventGatewayFactory,
                _vdiModeService,
                _dynamicNeighborService);

            _turnProbingStep = new TurnProbingStep(
                _logService,
                _taskFactory,
                _aesUtilities,
                _gatewayService,
                _restCallService,
                _userInfoCacheService,
                _userPreferenceCacheService);

            _loadButtonStep = new LoadButtonsStep(
                _logService,
                _userPreferenceCacheService,
                _gatewayService,
                _sfuService,
                _userInfoCacheService,
                _audioService,
                _logonLogoffServiceApi,
                _eventAggregator,
                _taskFactory,
                _refreshLoginService,
                _audioDeviceManager,
                _dynamicIntercomUserService,
                _speedDialExtensionManagerFactory,
                _cloudHubService,
                _cloudHubSettingsService,
                _activityRecordStringService,
                _soundPlayer,
                _recordingLocationService,
                _voiceRecordingService,
                _functionKeyService,
                _vdiModeService,
                _logOffScheduler,
                _audioProfileService,
                _mediaLogService,
                _callRecordManager,
                _sanitiseCallRecordService,
                _dynamicNeighborService,
                _applicationSettingsCacheService,
                _dispatcherProvider,
                _remoteControllerManager,
                _complianceManager,
                _applicationSizeService);
            
            _stepLogoffStep = new LogoffStep(
                _taskFactory,
                _logonLogoffServiceApi,
                _softLoginService,
                _warningToneService,
                _refreshLoginService,
                _soundPlayer,
                _buttonBoardService,
                _broadcastService,
                _transcriptionService,
                _buttonBoardPresenter,
                _callHistoryService,
                _audioDeviceManager,
                _intercomService,
                _deviceExclusivityService,
                _ipMonitor,
                _dynamicIntercomUserService,
                _paginationService,
                _notificationService,
                _speedDialExtensionManagerFactory,
                _waveFileExpiringTimer,
                _cdtExtensionService,
                _cloudDialToneActivityRecordService,
                _intercomActivityRecordService,
                _buttonStore,
                _recordingStatusService,
                _recordingLocationService,
                _functionKeyService,
                _logOffScheduler,
                _voiceRecordingService,
                _audioProfileService,
                _mediaLogService,
                _traderProductTypeService,
                _logService,
                _remoteControllerManager);
            
            // The gateway logoff uses the gateway and SFU services, the same pair that
            // LoadButtonsStep receives.
            _gatewayLogoffStep = new GatewayLogoffStep(_gatewayService, _sfuService);
            
            _complianceLogoffStep = new ComplianceLogoffStep(
                _logService,
                _logonLogoffServiceApi,
                _recordingIndicatorService,
                _voiceRecordingService,
                _callRecordManager,
                _callRecordUploadRetryService,
                _recordingStatusService,
                _webActivityRecordStringService);

            // The user logoff step receives the connection provider and access token manager that
            // are also given to the credentials login step.
            _userLogoffStep = new UserLogoffStep(
                _logService,
                _logFileUploadService,
                _restCallService,
                _userInfoCacheService,
                _callRecordNotificationService,
                _loginDataManager,
                _connectionProvider,
                _dynamicNeighborService,
                _accessTokenManager,
                _logonLogoffServiceApi);
                
            // The cloud hub logoff step is the first one LogOff runs while LoggedIn is set.
            _cloudHubLogoffStep = new CloudHubLogoffStep(_cloudHubService, _gatewayService, _logService);
        }
    }
}
