using System;
using System.Text;
using System.Threading.Tasks;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.CallManager.QosStats;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9Logging.Contracts;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Qos;

namespace C9CallTypes.Pbx.Services.CallManager.QosStats
{
    /// <summary>
    /// Reports call quality for one call at a time. A new start cancels and replaces the
    /// cancellation source, so only the latest loop runs.
    /// </summary>
    public class QosStatsService : IQosStatsService
    {
        private readonly ILogService _logService;
        private readonly ISipService _sipService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IQosRepository _qosRepository;
        private readonly ITaskService _taskService;
        private readonly ITaskFactory _taskFactory;
        private System.Threading.CancellationTokenSource _cancelTokenSource;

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

        /// <summary>
        /// Starts gathering QoS stats for a given {T:ICallModel} object.
        /// </summary>
        /// <param name="callModel"> the PBX call object of type {T:ICallModel}.</param>
        public void StartGatheringStats(ICallModel callModel)
        {
            // The previous source is cancelled and disposed before it is replaced. Each loop keeps
            // its own source, so a loop started earlier ends at its next check.
            _cancelTokenSource?.Cancel();
            _cancelTokenSource?.Dispose();
            _cancelTokenSource = new System.Threading.CancellationTokenSource();
            var cancelTokenSource = _cancelTokenSource;

            _taskService.Run(async () =>
            {
                while (true)
                {
                    // The loop waits first, so the first sample is sent ten seconds after start.
                    // The cancel check comes after the wait, so a stop takes effect within one
                    // interval.
                    await _taskFactory.Delay(TimeSpan.FromMilliseconds(10000));
                    if (cancelTokenSource.IsCancellationRequested)
                    {
                        break;
                    }

                    await GetStats(callModel);
                }
            });
        }

        /// <summary>
        /// Fetches QoS stats for a given {T:ICallModel} object.
        /// </summary>
        /// <param name="callModel"> the PBX call object of type {T:ICallModel}.</param>
        public string FetchStats(ICallModel callModel)
        {
            try
            {
                var stats = _sipService.GetStats(callModel.ConnectionId);

                if (string.IsNullOrEmpty(stats))
                {
                    return string.Empty;
                }

                // Every "#IO" token in the raw stats is replaced with 0 before the stats are
                // embedded in the JSON.
                stats = stats.Replace("#IO", "0");
                var qosDataString = CreateQosDataString(stats, callModel);

                if (!string.IsNullOrEmpty(qosDataString))
                {
                    return qosDataString;
                }

                return string.Empty;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to get click to call Qos Data");
                return string.Empty;
            }
        }

        /// <summary>
        /// Stops gathering QoS stats for a given {T:ICallModel} object and sends data.
        /// </summary>
        /// <param name="callModel"> the PBX call object of type {T:ICallModel}.</param>
        public void StopGatheringStats(ICallModel callModel)
        {
            // Cancelling only ends the periodic loop at its next wake-up. The final sample below
            // is still sent.
            _cancelTokenSource?.Cancel();

            // send one last stats call before stopping
            _taskService.Run(async () =>
            {
                await GetStats(callModel);
            });
        }

        /// <summary>
        /// Gets the QoS stats from a given {T:ICallModel}, formatted call id and formatted extension number and calls the gateways.
        /// </summary>
        /// <param name="callModel"> the PBX call object of type {T:ICallModel}.</param>
        private async Task GetStats(ICallModel callModel)
        {
            try
            {
                var stats = _sipService.GetStats(callModel.ConnectionId);

                if (string.IsNullOrEmpty(stats))
                {
                    return;
                }

                stats = stats.Replace("#IO", "0");
                var qosDataString = CreateQosDataString(stats, callModel);

                if (!string.IsNullOrEmpty(qosDataString))
                {
                    await SendStats(qosDataString);
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to get click to call Qos Data");
            }
        }

        /// <summary>
        /// Creates a string containing QoS stats in JSON format.
        /// </summary>
        /// <param name="stats"> the raw stats string.</param>
        /// <param name="callModel"> the PBX call object of type {T:ICallModel}.</param>
        /// <returns><see langword="string"/> containing QoS data.</returns>
        private string CreateQosDataString(string stats, ICallModel callModel)
        {
            // No user info means there is no identity to attach, so the sample is dropped.
            var userInfo = _userInfoCacheService?.Value;

            if (userInfo == null)
            {
                return string.Empty;
            }

            // Spaces in the remote name become underscores, because the name is also used as the
            // leg key. For example, " Jo Smith " becomes "Jo_Smith".
            var remotePeerId = callModel.FarEndContactName.Trim().Replace(" ", "_");
            var myPeerId = userInfo.UserName;

            var stringBuilder = new StringBuilder();

            stringBuilder.Append("[{");
            stringBuilder.Append("\"callstats\": {");
            stringBuilder.Append(string.Format("\"firmID\": {0},", userInfo.LoginInfo.FirmId));
            stringBuilder.Append("\"firmName\": \"" + userInfo.LoginInfo.FirmName + "\",");
            stringBuilder.Append("\"peerID\": \"" + myPeerId + "\",");
            stringBuilder.Append("\"sessionid\": \"" + userInfo.SessionId + "\",");
            stringBuilder.Append("\"ucID\": \"" + callModel.UcId + "\",");
            stringBuilder.Append(string.Format("\"userID\": {0},", userInfo.LoginInfo.UserId));
            stringBuilder.Append("\"username\": \"" + userInfo.UserName + "\",");
            stringBuilder.Append("\"vcname\": \"" + callModel.VcName + "\",");
            stringBuilder.Append("\"legs\": {");
            stringBuilder.Append("\"" + remotePeerId + "\": {");
            stringBuilder.Append("\"rmtpeerid\": \"" + remotePeerId + "\",");
            stringBuilder.Append("\"mypeerid\": \"" + myPeerId + "\",");
            stringBuilder.Append(stats);
            stringBuilder.Append("}");
            stringBuilder.Append("}");
            stringBuilder.Append("},");
            stringBuilder.Append("\"diag\": \"stats\"");
            stringBuilder.Append("}]");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Sends a string containing QoS data to the gateways.
        /// </summary>
        /// <param name="qosDataString"> the QoS data in string format.</param>
        private async Task SendStats(string qosDataString)
        {
            try
            {
                await _qosRepository.AddQosData(qosDataString);
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to send click to call qos data");
            }
        }
    }
}
