/*
 * Runs the login stage that logs the user on to the gateway, waits for the socket message carrying
 * the socket ID, and then starts the per-user services in a fixed order. StartAsync subscribes to
 * the gateway's SoMessage and UpdateSocketId events, calls Login and races it against a timeout. A
 * local cancellation source, linked to the caller's source and set to cancel after that timeout,
 * is what tells a timeout apart from a user cancellation. After a successful gateway login, SFU
 * buttons are set, the socket message is awaited within what remains of the same timeout, and
 * recording, compliance, audio, neighbor, function key and view services log on before the first
 * view is chosen. Every path returns a LoginStepResult marked Cancelled, TimedOut, Failed or
 * Success.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.MediaLogUpload;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.FunctionKeys;
using Prism.Events;
using QuabeVia.Components.Neighbor;
using QuabeVia.Components.VoiceRecording;
using DrameNix.Common.Events;
using QuabeVia.Components.CloudSFU;
using C9CloudHub.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.ExtensionAppearances;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.RemoteControl;
using DrameNix.Common.Compliance;
using C9Theme;
using IApplicationSizeService = DrameNix.Common.IApplicationSizeService;

namespace QuabeVia.Components.Authentication.LoginServices.LoginSteps
{
    /// <summary>
    /// This is basically the login step after the productsetup step.
    /// This is where we will call the gateway service.
    /// </summary>
    public class LoadButtonsStep : ILoginStep
    {
        /// <summary>
        /// Value a button's Sfu flag must equal for the button's C9RefNum to be passed to the SFU
        /// service as enabled.
        /// </summary>
        private const Int32 SfuOn = 1;

        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IGatewayService _gatewayService;
        private readonly ISfuService _sfuService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ILogonLogoffServiceApi _logonLogoffServiceApi;
        private readonly IEventAggregator _eventAggregator;
        private readonly ITaskFactory _taskFactory;
        private readonly IRefreshLoginService _refreshLoginService;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly IActivityRecordStringService _activityRecordStringService;
        private readonly ISoundPlayer _soundPlayer;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly IVoiceRecordingService _voiceRecordingService;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly ICloudHubService _cloudHubService;
        private readonly ICloudHubSettingsService _cloudHubSettingsService;
        private readonly IVdiModeService _vdiModeService;
        private readonly ILogOffScheduler _logOffScheduler;
        private readonly IAudioProfileService _audioProfileService;
        private readonly IMediaLogService _mediaLogService;
        private readonly ICallRecordManager _callRecordManager;
        private readonly ISanitiseCallRecordService _sanitiseCallRecordService;
        private readonly IDynamicNeighborService _dynamicNeighborService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IRemoteControllerManager _remoteControllerManager;
        private readonly IComplianceManager _complianceManager;
        private readonly IApplicationSizeService _applicationSizeService;

        /// <summary>
        /// Only stores the injected services; no login work starts until StartAsync is called.
        /// </summary>
        public LoadButtonsStep(ILogService logService
                               , IUserPreferenceCacheService userPreferenceCacheService
                               , IGatewayService gatewayService
                               , ISfuService sfuService
                               , IUserInfoCacheService userInfoCacheService
                               , IAudioService audioService
                               , ILogonLogoffServiceApi logonLogoffServiceApi
                               , IEventAggregator eventAggregator
                               , ITaskFactory taskFactory
            , IRefreshLoginService refreshLoginService
                               , IAudioDeviceManager audioDeviceManager
                               , IDynamicIntercomUserService dynamicIntercomUserService
                               , ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory
            , ICloudHubService cloudHubService
                               , ICloudHubSettingsService cloudHubSettingsService
                               , IActivityRecordStringService activityRecordStringService
                               , ISoundPlayer soundPlayer
                               , IRecordingLocationService recordingLocationService
                               , IVoiceRecordingService voiceRecordingService
                               , IFunctionKeyService functionKeyService
                               , IVdiModeService vdiModeService
                               , ILogOffScheduler logOffScheduler
                               , IAudioProfileService audioProfileService
                               , IMediaLogService mediaLogService
                               , ICallRecordManager callRecordManager
                               , ISanitiseCallRecordService sanitiseCallRecordService
                               , IDynamicNeighborService dynamicNeighborService
                               , IApplicationSettingsCacheService applicationSettingsCacheService
                               , IDispatcherProvider dispatcherProvider
            , IRemoteControllerManager remoteControllerManager
            , IComplianceManager complianceManager
            , IApplicationSizeService applicationSizeService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _gatewayService = gatewayService;
            _sfuService = sfuService;
            _userInfoCacheService = userInfoCacheService;
            _logonLogoffServiceApi = logonLogoffServiceApi;
            _eventAggregator = eventAggregator;
            _taskFactory = taskFactory;
            _refreshLoginService = refreshLoginService;
            _audioDeviceManager = audioDeviceManager;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            _cloudHubService = cloudHubService;
            _cloudHubSettingsService = cloudHubSettingsService;
            _activityRecordStringService = activityRecordStringService;
            _soundPlayer = soundPlayer;
            _recordingLocationService = recordingLocationService;
            _voiceRecordingService = voiceRecordingService;
            _functionKeyService = functionKeyService;
            _vdiModeService = vdiModeService;
            _logOffScheduler = logOffScheduler;
            _mediaLogService = mediaLogService;
            _callRecordManager = callRecordManager;
            _sanitiseCallRecordService = sanitiseCallRecordService;
            _dynamicNeighborService = dynamicNeighborService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _audioProfileService = audioProfileService;
            _dispatcherProvider = dispatcherProvider;
            _remoteControllerManager = remoteControllerManager;
            _complianceManager = complianceManager;
            _applicationSizeService = applicationSizeService;
        }

        /// <summary>
        /// Runs the refresh-login hook on the dispatcher thread with BeginInvoke, so the gateway
        /// thread raising UpdateSocketId does not wait for it. This handler stays attached after
        /// StartAsync returns, so later socket ID changes still reach the refresh-login service.
        /// </summary>
        private void OnSocketIdUpdated(string socketId)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                _refreshLoginService.OnLogOn(socketId);
            }));
        }

        public string StepDisplayMessage
        {
            // Published to the login state context as the first thing StartAsync does, with the
            // flag set to false.
            get { return "Loading Buttons..."; }
        }

        /// <summary>
        ///     Start logging in.
        ///     Subscribes the the SO event.
        ///     Invokes Gateway service asychronous login call.
        ///     Invokes the Subscribe to all buttons and abides by Max timeout time.
        ///     The SO login event that acts as a callback to the gateway login sets the result as a TCS result
        ///     Wait for whatever happens first (the gateway login, or the so card arriving within timeout)
        ///     If the gateway login doesn't arrive first, we cancel the rest of the login (The SO event will still come arrive later with a different socket ID thus avoiding the issue of logging in with the wrong socket.)
        ///     Cancellation stops logging and keeps cleaning up in case SO event arrives later
        ///     Else Subscribe to all buttons
        /// </summary>
        public async Task<LoginStepResult<T>> StartAsync<T>(bool loadLocalCache, TimeSpan timeoutSpan, ILoginStateContextPublisher stateContextPublisher, CancellationTokenSource cancellationTokenSource, params object[] parameters) where T : class
        {
            stateContextPublisher.Publish(StepDisplayMessage, false);

            // Captured once for the user name in the Cancelled and TimedOut messages; later steps
            // read the cache again instead.
            var privateUserInfo = _userInfoCacheService.Value;

            var loginResult = new LoginStepResult<T>();

            // This source is the single clock for both waits below. It is cancelled either by the
            // timeout or, through the registration that follows, by the caller's source.
            var localCancellationTokenSource = new CancellationTokenSource();

            // Cancelling the caller's source queues the local Cancel on a factory task, so the
            // local source turns cancelled just after the outer one. That is why each check below
            // tests the outer source first; otherwise a user cancellation would be reported as a
            // timeout.
            var localCancellationReg = cancellationTokenSource
              .Token
              .Register(() => _taskFactory.StartNew(() => { localCancellationTokenSource.Cancel(); }));

            // Exit early if we cancelled.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                // The try/finally has not been entered yet, so the registration and local source
                // must be disposed here by hand.
                localCancellationReg.Dispose();
                localCancellationTokenSource.Dispose();

                return loginResult.Cancelled($"user={privateUserInfo.UserName} description=Login cancelled.");
            }

            // Completed with the socket ID from the SoMessage event; the second wait races this
            // task against the remaining timeout.
            var tcs = new TaskCompletionSource<string>();

            void HandleReceivedMessageOnCurrentThread(string socketId)
            {
                // Assumes one SoMessage per subscription, because the task can only be completed
                // once.
                tcs.SetResult(socketId);

                _logService.Info(
                    new SocketObjectRecorder(string.Empty, RecorderReason.SocketObjectEvent)
                        .GenerateMessage(null, RecordedWhen.SocketObjectReceived),
                    Loggers.Gateway);
            }

            // Attached before Login is called, so a socket message that arrives while the gateway
            // login is still running is still caught by tcs.
            _gatewayService.SoMessage += HandleReceivedMessageOnCurrentThread;

            // Removing the handler before adding it keeps one subscription when this step runs
            // again on a later login.
            _gatewayService.UpdateSocketId -= OnSocketIdUpdated;
            _gatewayService.UpdateSocketId += OnSocketIdUpdated;

            try
            {
                stateContextPublisher.Publish(LoginStatus.LoggedInGateway, true);

                // The task's integer result is tested below, and a negative value means a failed
                // login.
                var listenForGatewayLoginTask = _gatewayService.Login(_userInfoCacheService.Value);

                // The timeout clock starts here, before the gateway login finishes. For example,
                // with a 30 second timeout and a 10 second gateway login, the socket message then
                // has about 20 seconds left.
                localCancellationTokenSource.CancelAfter(timeoutSpan);

                // This delay is not tied to any token, so a user cancellation is noticed only
                // after the login finishes or the full timeout passes.
                var listenForGatewayLoginOrTimeout = _taskFactory.WhenAny(
                  listenForGatewayLoginTask
                  , _taskFactory.Delay(timeoutSpan)
                );

                await listenForGatewayLoginOrTimeout;

                // Exit early if we cancelled.
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return loginResult.Cancelled(
                        $"user={privateUserInfo.UserName} description=Login cancelled during load button.");
                }

                // Reached only when the caller did not cancel, so a cancelled local source here
                // can only come from CancelAfter.
                if (!cancellationTokenSource.IsCancellationRequested &&
                    localCancellationTokenSource.IsCancellationRequested)
                {
                    return loginResult.TimedOut(
                        $"user={privateUserInfo.UserName} description=Controller SO did not come back on time, timed out."
                        , "Load user buttons"
                        , _vdiModeService.VdiMode);
                }

                // If the delay won the race but the local source was not yet flagged, the login
                // task is still running and the else branch reports a failed controller login.
                if (listenForGatewayLoginTask.IsCompleted)
                {

                    if (listenForGatewayLoginTask.Result < 0)
                    {
                        loginResult.ResultCode = LoginStepResultCode.Failed;
                        loginResult.FailedReason = "Incorrect gateway parameters.";
                        loginResult.LogMessage.Message = $"description={loginResult.FailedReason}";
                        loginResult.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                        return loginResult;
                    }

                    // Gateway says we got buttons.
                    var subscribedHootButton = _userInfoCacheService.Value.ButtonArr != null && _userInfoCacheService.Value.ButtonArr.Any(b => b.IsNonMultiCastHootButton());
                    // Both checks are false when ButtonArr is null, so reaching the block below
                    // with sfuEnabled false still implies a non-null ButtonArr.
                    var subscribedTvAudioButton = _userInfoCacheService.Value.ButtonArr != null && _userInfoCacheService.Value.ButtonArr.Any(b => b.IsNonMultiCastTvAudio());
                    // A missing General preference section counts as SFU disabled.
                    var sfuEnabled = _userPreferenceCacheService.General?.SfuEnabled ?? false;

                    // The SFU service is always logged on here. Enabled buttons are only set when
                    // SFU is on in preferences with a button array, or a non-multicast hoot or TV
                    // button exists.
                    _sfuService.LogOn();
                    if ((sfuEnabled && _userInfoCacheService.Value.ButtonArr != null) || subscribedHootButton || subscribedTvAudioButton)
                    {
                        // With SFU enabled in preferences, every button whose Sfu flag equals
                        // SfuOn is taken. Otherwise only "hoot" and "tv" buttons with that flag
                        // are taken. For example, a hoot button with Sfu 1 is included, and an
                        // "intercom" button with Sfu 1 is included only when SFU is enabled. A
                        // null ButtonArr skips this block.
                        var sfuButtons = _userInfoCacheService.Value.ButtonArr.Where(x =>
                            (sfuEnabled || string.Equals(x.VcType, "hoot") || string.Equals(x.VcType, "tv"))
                            && x.Sfu == SfuOn)
                          .Select(x => x.C9RefNum)
                          .ToArray();

                        _sfuService.SetEnabledSfuButtons(sfuButtons);
                    }


                    // WhenAny does not throw when the delay is cancelled, so this await always
                    // returns and the cancellation flags decide the outcome.
                    var listenForSoMessage = _taskFactory.WhenAny(
                      tcs.Task
                      , _taskFactory.Delay(
                          timeoutSpan
                          , localCancellationTokenSource.Token));

                    await listenForSoMessage;

                    // Exit early if we cancelled.
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        return loginResult.Cancelled(
                            $"user={privateUserInfo.UserName} description=Login cancelled during load button.");
                    }

                    // The same test as after the first wait: a local cancellation without an outer
                    // one means the remaining timeout ran out before the socket message.
                    if (!cancellationTokenSource.IsCancellationRequested &&
                        localCancellationTokenSource.IsCancellationRequested)
                    {
                        // Work-from-home VDI sessions get a timeout message from the gateway service instead of
                        // the generic controller message.
                        if (_vdiModeService.VdiMode == VdiMode.VdiWorkFromHome)
                        {
                            return loginResult.TimedOut(
                                $"user={privateUserInfo.UserName} description={_gatewayService.GetVdiConnectionTimoutMessage()}."
                                , "Load user buttons"
                                , _vdiModeService.VdiMode);
                        }

                        return loginResult.TimedOut(
                            $"user={privateUserInfo.UserName} description=Controller SO did not come back on time, timed out."
                            , "Load user buttons"
                            , _vdiModeService.VdiMode);
                    }

                    // We have an SO!
                    string socketId = null;

                    // If the wait ended without the socket message and without a cancellation,
                    // this whole block is skipped and the step still reports Success, with "NOT
                    // SET" as the socket ID.
                    if (tcs.Task.IsCompleted)
                    {
                        socketId = tcs.Task.Result;
                        _logService.Warn($"----- SO Message - my socket ID = {socketId}");
                        Console.WriteLine($"----- SO Message - my socket ID = {socketId}");

                        // Hands the socket ID straight to the refresh-login service; later changes
                        // arrive through OnSocketIdUpdated instead.
                        _refreshLoginService.OnLogOn(socketId);

                        _logService.Info($"Socket connection established with id: {socketId}.");
                        _logService.Info("Subscribed to all buttons");

                        // The loopback test runs only when both secure TURN and TURN probing are
                        // off in the Misc preferences. It is awaited, so it finishes before
                        // recording setup starts.
                        if (!_userPreferenceCacheService.Misc.EnableSecureTurn && !_userPreferenceCacheService.Misc.EnableTurnProbing)
                            await _gatewayService.StartLoopbackTestAsync(null, 10000, true);

                        // Only the insufficient-storage and integrity-failure results stop the
                        // login, each with its own user message; any other result lets the service
                        // startup go on.
                        var storageFolderResult = await _recordingLocationService.RecordingFolderSetup(_userInfoCacheService.Value);
                        if (storageFolderResult == RecordingFileStorage.InsufficientStorage || storageFolderResult == RecordingFileStorage.IntegrityVerificationFailed)
                        {
                            loginResult.ResultCode = LoginStepResultCode.Failed;
                            loginResult.FailedReason = storageFolderResult == RecordingFileStorage.IntegrityVerificationFailed
                                ? "Fortify integrity unable to be verified. Please contact your IT administrator."
                                : "Dalmemex detects that your disk is full.Your access has temporarily been suspended. Please contact your IT support to resolve this issue.";
                            loginResult.LogMessage.Message = $"description={loginResult.FailedReason}";
                            loginResult.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                            return loginResult;
                        }

                        // The disk space task starts only when the user's login info has
                        // FirmRecordingFailureDisable set.
                        if (_userInfoCacheService.Value.LoginInfo.FirmRecordingFailureDisable)
                            _recordingLocationService.StartDiskSpaceTask();

                        _complianceManager.LogOn();

                        // Sanitise is called before the call record manager's login hook, and that
                        // order is kept here.
                        _sanitiseCallRecordService.Sanitise();
                        _callRecordManager.OnLogin();

                        _voiceRecordingService.OnLogon();

                        _audioProfileService.Login();
                        _audioDeviceManager.OnLogin();
                        _dynamicNeighborService.OnLogin();


                        // Work-from-home VDI sessions wait two seconds here before the remaining services start.
                        if (_vdiModeService.VdiMode == VdiMode.VdiWorkFromHome)
                        {
                            // This delay uses the local token. If the caller cancels or the
                            // original timeout runs out during the two seconds, the delay throws
                            // and the catch turns that into a failed result.
                            await _taskFactory.Delay(TimeSpan.FromSeconds(2),
                                localCancellationTokenSource.Token);
                        }

                        _activityRecordStringService.OnLogin();
                        _dynamicIntercomUserService.OnLoginCompleted();
                        _logonLogoffServiceApi.LoginService(UiServicesWithLogOnLogOff.NamedPipeService);
                        _speedDialExtensionManagerFactory.OnLogin();

                        // A cloud call center product loads the click-to-call settings view and
                        // cloud dial tone loads its own settings view; any other product or a null
                        // General loads neither.
                        if (_userPreferenceCacheService.General?.DialToneProduct == DialPlanProduct.CloudCallCenter)
                        {
                            _logonLogoffServiceApi.LoginView(UiViewsWithLogOnLogOff.ClickToCallSettings);
                        }
                        else if (_userPreferenceCacheService.General?.DialToneProduct == DialPlanProduct.CloudDialTone)
                        {
                            _logonLogoffServiceApi.LoginView(UiViewsWithLogOnLogOff.CloudDialToneSettings);
                        }

                        _soundPlayer.OnLogOn();
                        await _cloudHubSettingsService.OnLogOn();
                        _functionKeyService.OnLogOn();
                        // Unlike the earlier reads, this one uses General without a
                        // null-conditional.
                        _cloudHubService.UpdateShouldRememberDevice(_userPreferenceCacheService.General.RememberDeviceOnHeldCalls);
                        _logonLogoffServiceApi.LoginService(UiServicesWithLogOnLogOff.ButtonDisplayService);
                        stateContextPublisher.Publish(LoginStatus.LoggedIn, true);
                        // A ChgPwd of zero lets the user continue; any other value shows the
                        // change-password view and nothing else.
                        if (_userInfoCacheService.Value.LoginInfo.ChgPwd == 0)
                        {
                            // The neighbor prompt wins when any dynamic neighbor is enabled and
                            // the prompt is not suppressed. Next comes the touch-setting prompt
                            // when TouchEnabled has never been set. Only the last branch shows the
                            // main view.
                            if (_dynamicNeighborService.DynamicNeighbors.Any()
                                && _dynamicNeighborService.DynamicNeighbors.Any(d => d.IsEnabled)
                                && !_applicationSettingsCacheService.SuppressChangeNeighborSetting)
                            {
                                _logonLogoffServiceApi.ShowView(UiViewsAtLogOn.ChangeNeighborSettings);
                            }
                            else if (!_applicationSettingsCacheService.WindowSettings.TouchEnabled.HasValue)
                            {
                                _logonLogoffServiceApi.ShowView(UiViewsAtLogOn.SetTouchSetting);
                            }
                            else
                            {
                                _logService.Kpi(
                                    $"User logged in with Touch Mode {(_applicationSettingsCacheService.WindowSettings.TouchEnabled.Value ? "On" : "Off")}; username={_userInfoCacheService.Value?.UserName}; deviceType={_vdiModeService.VdiMode}");
                                // The touch mode is applied and LoginCompleted is published only
                                // on the direct path to the main view, not when a settings or
                                // password view is shown first.
                                _applicationSizeService.TouchModeEnabled = _applicationSettingsCacheService.WindowSettings.TouchEnabled.Value;
                                _logonLogoffServiceApi.ShowView(UiViewsAtLogOn.MainView);
                                _eventAggregator.GetEvent<LoginCompleted>()
                                    .Publish(_userInfoCacheService.Value);

                            }


                        }
                        else
                        {
                            _logonLogoffServiceApi.ShowView(UiViewsAtLogOn.ChangePassword);
                        }



                        // These three start whichever first view was chosen, but only when the
                        // socket message arrived.
                        _logOffScheduler.OnLogin();
                        _mediaLogService.OnLogin();
                        _remoteControllerManager.Login();
                    }

                    // HID device events start on every successful path, including one with no
                    // socket ID.
                    _gatewayService.StartStopHidDeviceEvent(true);
                    loginResult.ResultCode = LoginStepResultCode.Success;
                    loginResult.LogMessage.Message = $"socketId={socketId ?? "NOT SET"} description=controller setup successfully.";
                    loginResult.LogMessage.TraderLogLevel = TraderLogLevel.Info;
                }
                else
                {
                    // Reached when the gateway login task had not finished although the first wait
                    // ended without a timeout flag.
                    loginResult.ResultCode = LoginStepResultCode.Failed;
                    loginResult.FailedReason = "Controller login failed";
                    loginResult.LogMessage.Message = $"description={loginResult.FailedReason}";
                    loginResult.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                    return loginResult;
                }

            }
            catch (Exception exc)
            {
                // Any exception from the gateway login or the service startup ends up here as a
                // Failed result, and the exception object is kept on the log message.
                loginResult.ResultCode = LoginStepResultCode.Failed;
                loginResult.FailedReason = "Login exception occurred";

                string message;
                // The log text comes from the exception returned by Recurse, while the outer
                // exception is stored separately.
                message = exc.Recurse().Message;
                loginResult.LogMessage.Message = message;
                loginResult.LogMessage.Exception = exc;
                loginResult.LogMessage.TraderLogLevel = TraderLogLevel.Error;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so a socket
                // message arriving later cannot complete this login's tcs. UpdateSocketId is left
                // attached on purpose.
                _gatewayService.SoMessage -= HandleReceivedMessageOnCurrentThread;
                localCancellationReg.Dispose();
                localCancellationTokenSource.Dispose();
            }

            // Reached from the success path and from the catch.
            return loginResult;
        }
    }
}
