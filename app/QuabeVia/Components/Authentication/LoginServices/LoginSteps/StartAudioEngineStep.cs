/*
 * Runs one login step that starts a gateway login and reports the outcome as a LoginStepResult<T>.
 * It reads the user id, name and session id from the cached user info and passes them, with a
 * fixed client tag, the entry assembly version, the timeout and a local cancellation token, to the
 * public event gateway. While that login request is in flight it initializes the wave file
 * expiration manager. The local token source is tied to the caller's source through a
 * registration, and both are disposed on every return path of StartAsync.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MineTra.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
// ReSharper disable ParameterHidesMember
// ReSharper disable AccessToDisposedClosure

namespace QuabeVia.Components.Authentication.LoginServices.LoginSteps
{
    using QuabeVia.Components.Authentication.LoginServices.Context;

    public class StartAudioEngineStep : ILoginStep
    {
        private readonly IGatewayService _gatewayService;
        private readonly IWaveFileExpirationManager _waveFileExpiringTimer;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ITaskFactory _taskFactory;
        private readonly IEventGatewayFactory _eventGatewayFactory;
        private readonly IVdiModeService _vdiModeService;
        private readonly Neighbor.IDynamicNeighborService _dynamicNeighborService;

        public StartAudioEngineStep(
            IGatewayService gatewayService,
            IWaveFileExpirationManager waveFileExpiringTimer,
            IUserInfoCacheService userInfoCacheService, 
            ITaskFactory taskFactory,
            IEventGatewayFactory eventGatewayFactory,
            IVdiModeService vdiModeService, 
            Neighbor.IDynamicNeighborService dynamicNeighborService)
        {
            _gatewayService = gatewayService;
            _waveFileExpiringTimer = waveFileExpiringTimer;
            _userInfoCacheService = userInfoCacheService;
            _taskFactory = taskFactory;
            _eventGatewayFactory = eventGatewayFactory;
            _vdiModeService = vdiModeService;
            _dynamicNeighborService = dynamicNeighborService;
        }

        public string StepDisplayMessage
        {
            get
            {
                return "Starting Audio Engine...";
            }
        }

        public async Task<LoginStepResult<T>> StartAsync<T>(
            bool loadLocalCache,
            TimeSpan timeoutSpan,
            ILoginStateContextPublisher stateContextPublisher,
            CancellationTokenSource cancellationTokenSource,
            params object[] parameters) where T : class
        {
            // Shown as a headline status rather than a detail line.
            stateContextPublisher.Publish(StepDisplayMessage, isDetailMessage: false);

            var userInfoCache = _userInfoCacheService.Value;
            var stepResult = new LoginStepResult<T>();

            // A separate source is used so the login call only sees this token; the registration
            // queues the Cancel through _taskFactory instead of running it inside the caller's own
            // Cancel call.
            var localCancellationTokenSource = new CancellationTokenSource();
            var registration = cancellationTokenSource.Token.Register(() =>
            {
                _taskFactory.StartNew(() => localCancellationTokenSource.Cancel());
            });

            // The task is started but not awaited yet, so the expiration manager below is
            // initialized while the login is already running. If GetEntryAssembly returns null,
            // the null-conditional chain passes a null version.
            var grpcLoginTask = _eventGatewayFactory.PublicGatewayService.GrpcLogin(
                userInfoCache.LoginInfo.UserId,
                userInfoCache.UserName,
                userInfoCache.SessionId,
                "TraderCS",
                Assembly.GetEntryAssembly()?.GetName().Version.ToString(),
                timeoutSpan,
                localCancellationTokenSource.Token);

            _waveFileExpiringTimer.Initialize();

            var grpcLoginResult = await grpcLoginTask;

            // The caller's source is checked rather than the local one, so a cancel requested
            // during the call yields Cancelled even when the login itself returned Success.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                stepResult = stepResult.Cancelled($"user={userInfoCache.UserName} description=Login cancelled during start grpc login - turn probing.");
                registration.Dispose();
                localCancellationTokenSource.Dispose();
                return stepResult;
            }

            // Any code other than Success is reported as a warning, and the code itself is written
            // into the log text as reason=.
            if (grpcLoginResult != GrpcLoginCode.Success)
            {
                registration.Dispose();
                localCancellationTokenSource.Dispose();
                stepResult.ResultCode = LoginStepResultCode.Failed;
                stepResult.FailedReason = "Grpc login failed";
                stepResult.LogMessage.Message = $"userId={userInfoCache.LoginInfo.UserId} userName={userInfoCache.UserName} sessionId={userInfoCache.SessionId} description={stepResult.FailedReason} reason={grpcLoginResult}";
                stepResult.LogMessage.TraderLogLevel = DrameNix.Common.TraderLogLevel.Warning;
                return stepResult;
            }

            stepResult.ResultCode = LoginStepResultCode.Success;
            var msg = $"userId={userInfoCache.LoginInfo.UserId} userName={userInfoCache.UserName} sessionId={userInfoCache.SessionId} description=";
            msg += $"grpc login - success. ";
            // Worked cases: UseIceForVoice true gives "Turn probing for all calls"; UseIceForVoice
            // false and UseIceForHootAndHoler true gives "Turn probing for hoot and holler"; both
            // false leave "Turn probing " with nothing after it.
            msg += $"Turn probing {(_userInfoCacheService.Value.UseIceForVoice ? string.Empty : _userInfoCacheService.Value.UseIceForHootAndHoler ? "for hoot and holler" : string.Empty)}{(_userInfoCacheService.Value.UseIceForVoice ? "for all calls" : string.Empty)}";

            stepResult.LogMessage.Message = msg;
            stepResult.LogMessage.TraderLogLevel = DrameNix.Common.TraderLogLevel.Info;
            registration.Dispose();
            localCancellationTokenSource.Dispose();
            return stepResult;
        }

        /// <summary>
        /// Returns true as soon as one exception, after Flatten unwraps nested aggregates, or that
        /// exception's direct inner exception has a message containing the fixed marker text. A
        /// null aggregate or one with no inner exceptions gives false.
        /// </summary>
        private bool IsACitrixException(AggregateException aggregateException)
        {
            var retVal = false;

            if (aggregateException != null && aggregateException.InnerExceptions.Count > 0)
            {
                foreach (var ex in aggregateException.Flatten().InnerExceptions)
                {
                    if (ex.Message.Contains("Citrix") || (ex.InnerException != null && ex.InnerException.Message.Contains("Citrix")))
                    {
                        retVal = true;
                        break;
                    }
                }
            }

            return retVal;
        }
    }
}
