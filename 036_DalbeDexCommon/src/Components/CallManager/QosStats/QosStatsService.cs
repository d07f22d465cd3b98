/*
 * Collects QoS statistics for one call at a time from the SIP service, wraps them in a JSON
 * document with user and call identifiers, and passes the result to the QoS repository.
 * StartGatheringStats runs a background loop that samples every 10 seconds until its token is
 * cancelled. StopGatheringStats cancels that loop and sends one final sample. A single token field
 * is shared, so starting stats for a second call cancels the first call's loop. Failures while
 * fetching, building or sending are logged rather than thrown.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DalbeDex.Common.Components.Services.SipServices;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Qos;
using DrameNix.Contracts;
using DrameNix.Common.Components.UserPreferences;
using C9Logging.Contracts;

namespace DalbeDex.Common.Components.CallManager.QosStats
{
    public class QosStatsService : IQosStatsService
    {
        private readonly ILogService _logService;
        private readonly ISipService _sipService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IQosRepository _qosRepository;
        private readonly ITaskService _taskService;
        private readonly ITaskFactory _taskFactory;
        /// <summary>
        /// Cancels the loop started by the latest StartGatheringStats call, and is replaced on
        /// every start.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;

        public QosStatsService(ILogService logService,
            ITaskService taskService,
            ISipService sipService,
            IUserInfoCacheService userInfoCacheService,
            IQosRepository qosRepository,
            ITaskFactory taskFactory)
        {
            _logService = logService;
            _taskFactory = taskFactory;
            _sipService = sipService;
            _userInfoCacheService = userInfoCacheService;
            _qosRepository = qosRepository;
            _taskService = taskService;
        }

        public void StartGatheringStats(CallModel callModel)
        {
            // Starting again cancels the previous token before replacing it, so an earlier loop
            // ends at its next check.
            _cancelTokenSource?.Cancel();
            _cancelTokenSource?.Dispose();
            _cancelTokenSource = new CancellationTokenSource();
            // The token is captured per loop, so each loop keeps watching its own source even
            // after the field is replaced.
            var cancelToken = _cancelTokenSource.Token;
            _taskService.Run(async () =>
            {
                while (true)
                {
                    // The wait comes before the check, so the first sample is taken 10 seconds
                    // after the start, and a cancelled loop exits only when its current wait ends.
                    await _taskFactory.Delay(TimeSpan.FromMilliseconds(10000));

                    if (cancelToken.IsCancellationRequested)
                        break;

                    await GetStats(callModel);
                }
            });
        }

        /// <summary>
        /// Runs the same steps as GetStats but returns the JSON instead of sending it. An empty
        /// string means no stats, no user info or an exception.
        /// </summary>
        public string FetchStats(CallModel callModel)
        {
            try
            {
                var stats = _sipService.GetStats(callModel.ConnectionId);

                if (string.IsNullOrEmpty(stats))
                    return string.Empty;

                // Every #IO occurrence becomes 0 before the fragment is embedded.
                var sanitizedStats = stats.Replace("#IO", "0");
                var qosDataString = CreateQosDataString(sanitizedStats, callModel);

                if (!string.IsNullOrEmpty(qosDataString))
                    return qosDataString;
                return string.Empty;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to get click to call Qos Data");
                return string.Empty;
            }
        }

        public void StopGatheringStats(CallModel callModel)
        {
            // Cancels without waiting for the loop. The extra run below sends one final sample, so
            // stats are captured as the call stops.
            _cancelTokenSource?.Cancel();
            _taskService.Run(async () =>
            {
                await GetStats(callModel);
            });
        }


        private async Task GetStats(CallModel callModel)
        {
            try
            {
                var stats = _sipService.GetStats(callModel.ConnectionId);

                if (string.IsNullOrEmpty(stats))
                    return;

                var sanitizedStats = stats.Replace("#IO", "0");
                var qosDataString = CreateQosDataString(sanitizedStats, callModel);

                if (!string.IsNullOrEmpty(qosDataString))
                    await SendStats(qosDataString);
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to get click to call Qos Data");
            }
        }

        private string CreateQosDataString(string stats, CallModel callModel)
        {
            var userInfo = _userInfoCacheService?.Value;
            if (userInfo == null)
                return string.Empty;

            // Spaces become underscores after trimming, so a FarEndContactName of " Front Desk "
            // gives Front_Desk, used both as the leg key and as rmtpeerid.
            var peerName = callModel.FarEndContactName.Trim().Replace(" ", "_");
            var myPeerName = userInfo.UserName;

            var sb = new StringBuilder();
            // The output is an array holding one object. That object has callstats, which nests
            // legs and then one object keyed by the peer name, plus diag set to stats.
            sb.Append("[{");
            sb.Append("\"callstats\": {");
            sb.Append($"\"firmID\": {userInfo.LoginInfo.FirmId},");
            sb.Append($"\"firmName\": \"{userInfo.LoginInfo.FirmName}\",");
            sb.Append($"\"peerID\": \"{myPeerName}\",");
            sb.Append($"\"sessionid\": \"{userInfo.SessionId}\",");
            sb.Append($"\"ucID\": \"{callModel.UcId}\",");
            sb.Append($"\"userID\": {userInfo.LoginInfo.UserId},");
            sb.Append($"\"username\": \"{userInfo.UserName}\",");
            sb.Append($"\"vcname\": \"{callModel.VcName}\",");
            sb.Append("\"legs\": {");
            sb.Append($"\"{peerName}\": {{");
            sb.Append($"\"rmtpeerid\": \"{peerName}\",");
            sb.Append($"\"mypeerid\": \"{myPeerName}\",");
            // The stats text is inserted verbatim after a trailing comma, so the result is
            // well-formed JSON only when that text holds name/value members.
            sb.Append(stats);
            sb.Append("}");
            sb.Append("}");
            sb.Append("},");
            sb.Append("\"diag\": \"stats\"");
            sb.Append( "}]" );

            return sb.ToString();
        }

        private async Task SendStats(string qosDataString)
        {
            try
            {
                // Repository errors are logged and swallowed, so the sampling loop keeps running.
                await _qosRepository.AddQosData(qosDataString);
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to send click to call qos data");
            }
        }
    }
}
