/*
 * Runs the login step that hands the STUN/TURN server list to the gateway for probing. The step is
 * skipped with Success when turn probing is disabled in the misc preferences. Otherwise it checks
 * for cancellation and falls back to the general server list when the probe list is empty. It then
 * converts each server with ToMediaObject and awaits SetGlobalStunServers under a local token tied
 * to the caller's source. A null list, a false result from the gateway, or cancellation each end
 * the step early with their own result, and the token source and registration are disposed before
 * returning once they exist.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9Logging;
using C9Logging.Contracts;
using MineTra.Components.Gateway;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
// ReSharper disable ParameterHidesMember
// ReSharper disable AccessToDisposedClosure

namespace QuabeVia.Components.Authentication.LoginServices.LoginSteps
{
    using QuabeVia.Components.Authentication.LoginServices.Context;

    internal class TurnProbingStep : ILoginStep
    {
        private readonly ILogService _logService;
        private readonly IGatewayService _gatewayService;
        private readonly IRestCallService _restCallService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ITaskFactory _taskFactory;
        private readonly IAesUtilities _aesUtilities;

        public TurnProbingStep(
            ILogService logService, 
            ITaskFactory taskFactory, 
            IAesUtilities aesUtilities, 
            IGatewayService gatewayService, 
            IRestCallService restCallService,
            IUserInfoCacheService userInfoCacheService, 
            IUserPreferenceCacheService userPreferenceCacheService)
        {
            _logService = logService;
            _gatewayService = gatewayService;
            _restCallService = restCallService;
            _userInfoCacheService = userInfoCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _taskFactory = taskFactory;
            _aesUtilities = aesUtilities;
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
            stateContextPublisher.Publish(StepDisplayMessage, isDetailMessage: false);

            var userInfoCache = _userInfoCacheService.Value;
            var stepResult = new LoginStepResult<T>();

            // This check comes before the cancellation check, so a disabled step reports Success
            // even if login was already cancelled.
            if (!_userPreferenceCacheService.Misc.EnableTurnProbing)
            {
                stepResult.ResultCode = LoginStepResultCode.Success;
                stepResult.LogMessage.Message = "description=audio engine setup - turn probing - skipped.";
                stepResult.LogMessage.TraderLogLevel = TraderLogLevel.Info;
                return stepResult;
            }

            // Nothing has been registered yet at this point, so there is nothing to dispose before
            // returning.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                return stepResult.Cancelled($"user={userInfoCache.UserName} description=Login cancelled during start audio engine - turn probing.");
            }

            // A null or empty probe list is replaced by StunServers. The assignment writes into
            // the cached user info itself, so later readers of StunServersToProbe see the fallback
            // list.
            if (userInfoCache?.StunServersToProbe?.Any() != true && userInfoCache != null)
            {
                userInfoCache.StunServersToProbe = userInfoCache.StunServers;
                _logService.Info("StunServersToProbe is empty, falling back to StunServers");
            }

            // This is reached only when StunServers was also null. An empty but non-null
            // StunServers list passes through and is sent to the gateway with no entries.
            if (userInfoCache?.StunServersToProbe == null)
            {
                stepResult.ResultCode = LoginStepResultCode.Failed;
                stepResult.FailedReason = "No Turn servers for probing";
                stepResult.LogMessage.Message = $"description={stepResult.FailedReason}";
                stepResult.LogMessage.TraderLogLevel = TraderLogLevel.Warning;
                return stepResult;
            }

            var localCancellationTokenSource = new CancellationTokenSource();
            var registration = cancellationTokenSource.Token.Register(() =>
            {
                _taskFactory.StartNew(() => localCancellationTokenSource.Cancel());
            });

            // Select is lazy, so ToMediaObject, the password decryption and the EnableSecureTurn
            // read run when the gateway enumerates the sequence, once per enumeration.
            var startAudioEngineResult = await _gatewayService.SetGlobalStunServers(
                userInfoCache.StunServersToProbe.Select(s => s.ToMediaObject(_userPreferenceCacheService.Misc.EnableSecureTurn, _aesUtilities)),
                15,
                timeoutSpan,
                localCancellationTokenSource.Token);

            // The caller's source decides cancellation here, so a cancel that arrives during the
            // call wins over a successful gateway result.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                registration.Dispose();
                localCancellationTokenSource.Dispose();
                return stepResult.Cancelled($"user={userInfoCache.UserName} description=Login cancelled during start audio engine - turn probing.");
            }

            if (!startAudioEngineResult)
            {
                registration.Dispose();
                localCancellationTokenSource.Dispose();
                stepResult.ResultCode = LoginStepResultCode.Failed;
                stepResult.FailedReason = "Turn server probing failed";
                stepResult.LogMessage.Message = $"description={stepResult.FailedReason}";
                stepResult.LogMessage.TraderLogLevel = TraderLogLevel.Warning;
                return stepResult;
            }

            registration.Dispose();
            localCancellationTokenSource.Dispose();
            stepResult.ResultCode = LoginStepResultCode.Success;

            stepResult.LogMessage.Message = "description=audio engine setup - turn probing.";
            stepResult.LogMessage.TraderLogLevel = TraderLogLevel.Info;
            return stepResult;
        }
    }

    /// <summary>
    /// Helpers kept alongside TurnProbingStep.
    /// </summary>
    public static class StunServerExtension
    {
        /// <summary>
        /// Copies the host name and user name, decrypts the stored password through aesUtilities,
        /// and turns the region into its string form. IsSecure comes from the caller's flag rather
        /// than from the server entry.
        /// </summary>
        public static C9StunServer ToMediaObject(this StunServer original, bool secure, IAesUtilities aesUtilities)
        {
            return new C9StunServer
            {
                HostName = original.Hostname,
                IsSecure = secure,
                Password = aesUtilities.Decrypt(original.Password),
                Region = original.Region.ToString(),
                User = original.Username
            };
        }
    }
}
