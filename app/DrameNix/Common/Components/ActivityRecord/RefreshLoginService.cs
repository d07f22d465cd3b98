/*
 * Posts a refreshLogin command with the cached session id and a socket id through IRestCallService
 * every two minutes. OnLogOn must run on the dispatcher; it cancels any earlier loop, waits a
 * random 1 to 4999 ms, then starts a background loop that refreshes until its own token source is
 * cancelled by a later OnLogOn, OnLogOff or Dispose. Each successful refresh stores the server
 * time with a restarted Stopwatch so ServerTime keeps advancing between refreshes, records the
 * round trip, and forwards the time to the warning tone service. OnSystemTimeChanged forces an
 * immediate refresh while a loop is active, and separate helpers issue hexadecimal tick
 * timestamps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;

namespace DrameNix.Common.Components.ActivityRecord
{
    public class RefreshLoginService : IRefreshLoginService, IDisposable
    {
        private readonly ILogService _logService;

        private readonly IUserInfoCacheService _userInfoCacheService;

        private readonly IRestCallService _restCallService;

        private readonly IWarningToneService _warningToneService;

        /// <summary>
        /// Repeat refresh login every 2 minutes.
        /// </summary>
        private const int RefreshDelayMs = 120000;

        /// <summary>
        /// Server time reported by the last successful refresh; read it through ServerTime, which
        /// adds the time elapsed since then.
        /// </summary>
        DateTime _serverTime;

        /// <summary>
        /// Unix time in milliseconds, UTC
        /// </summary>
        public long LocalTimeEpochMs => DateTime.UtcNow.ToUnixEpochMs();

        /// <summary>
        /// Server time as UTC
        /// </summary>
        public DateTime ServerTime
        {
            // Before any refresh this is default(DateTime) plus zero, since the stopwatch has not
            // started. Example: if the server reported 12:00:00.000 and 1500 ms have elapsed, the
            // getter returns 12:00:01.500.
            get => _serverTime.AddMilliseconds(_elapsedSinceServerTime.ElapsedMilliseconds);

            private set
            {
                _serverTime = value;
                // Restart zeroes and starts the stopwatch, so elapsed time counts from this
                // assignment and not from an earlier one.
                _elapsedSinceServerTime.Restart();
            }
        }

        /// <summary>
        /// Server time as Unix time in ms.
        /// </summary>
        public long ServerTimeEpochMs => ServerTime.ToUnixEpochMs();

        /// <summary>
        /// Duration of the final POST attempt of the refresh that last produced a server time.
        /// </summary>
        public long ServerRoundtripMs { get; private set; }

        /// <summary>
        /// Used to calculate the elapsed time since server time was received
        /// </summary>
        private readonly Stopwatch _elapsedSinceServerTime = new Stopwatch();

        private readonly IDispatcherProvider _dispatcherProvider;

        private readonly ITaskFactory _taskFactory;

        public RefreshLoginService(
            ILogService logService,
            IUserInfoCacheService userInfoCacheService,
            IRestCallService restCallService,
            IWarningToneService warningToneService,
            ITaskFactory taskFactory,
            IDispatcherProvider dispatcherProvider
            )
        {
            _logService = logService;
            _userInfoCacheService = userInfoCacheService;
            _restCallService = restCallService;
            _warningToneService = warningToneService;
            _taskFactory = taskFactory;
            _dispatcherProvider = dispatcherProvider;
        }

        /// <summary>
        /// Source for the current loop; it is null before the first OnLogOn and after OnLogOff,
        /// which OnSystemTimeChanged reads as no active loop.
        /// </summary>
        public CancellationTokenSource RefreshTaskCancellationTokenSource { get; private set; }

        public void OnSystemTimeChanged(object sender, EventArgs args)
        {
            var combinedEventId = Guid.NewGuid();
            _logService.Info($"RefreshLoginService.OnSystemTimeChanged: User UTC time changes to {DateTime.UtcNow},  Guid is {combinedEventId}");

            // Marshalled to the dispatcher so the token source and _socketId are read on the
            // thread where OnLogOn and OnLogOff change them; the empty socket id left by OnLogOff
            // also blocks the refresh.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
            {
                if (RefreshTaskCancellationTokenSource != null && !RefreshTaskCancellationTokenSource.IsCancellationRequested && !string.IsNullOrEmpty(_socketId))
                {
                    _logService.Info($"RefreshLoginService.OnSystemTimeChanged: Invoked, UTC is {DateTime.UtcNow}, server time is {ServerTime}, roundtrip time is {ServerRoundtripMs}ms. Guid is {combinedEventId}. SocketId is: {_socketId}.");
                    // Update server time immediately
                    await RefreshLoginAndUpdateServerTimeDifference(RefreshTaskCancellationTokenSource, _socketId);
                }
                else
                {
                    _logService.Info($"RefreshLoginService.OnSystemTimeChanged: Not Invoked. Guid is {combinedEventId}.");
                }
            }));
        }

        /// <summary>
        /// Hex of the current UTC ticks, moved forward by addOffsetSec only when it is positive.
        /// Example: 30 adds 300,000,000 ticks. Calls within one tick return the same string, unlike
        /// GenerateUniqueTimeStampString.
        /// </summary>
        public string GenerateTimeStampString(int addOffsetSec = 0)
        {
            DateTime now = addOffsetSec > 0 ? HighResolutionDateTime.UtcNow.AddSeconds(addOffsetSec) : HighResolutionDateTime.UtcNow;
            return now.Ticks.ToString("X");
        }

        private static readonly object LockObject = new object();
        private static long _last;

        public string GenerateUniqueTimeStampString()
        {
            long now;
            // The lock is static, so uniqueness holds across all instances. When a call reads a
            // tick not later than the last one returned, it gets the last one + 1.
            lock (LockObject)
            {
                now = HighResolutionDateTime.UtcNow.Ticks;
                // Example: if _last is 0x1000 and the clock still reads 0x1000, this call returns
                // "1001".
                if (now <= _last)
                {
                    now = _last + 1;
                }
                _last = now;
            }
            return now.ToString("X");
        }

        public DateTime GetDateTimeNow()
        {
            return DateTime.Now;
        }

        public async void OnLogOn(string socketId)
        {
            var combinedEventId = Guid.NewGuid();

            // Because the method is async void, this exception does not reach the caller; it is
            // raised on the captured synchronization context.
            if (!_dispatcherProvider.Dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("This function needs to be invoked from dispatcher.");
            }

            // cancels earlier refresh
            RefreshTaskCancellationTokenSource?.Cancel();
            RefreshTaskCancellationTokenSource?.Dispose();

            RefreshTaskCancellationTokenSource = new CancellationTokenSource();
            // The loop captures this local copy, so it keeps watching its own source after a later
            // OnLogOn or OnLogOff replaces the property; cancelling that old source is what stops
            // the old loop.
            var localTokenSource = RefreshTaskCancellationTokenSource;

            _logService.Info($"Starting RefreshLoginService.RefreshWorker. SocketID is {socketId}.  Guid is {combinedEventId}");

            _socketId = socketId;
            // We need to spread out each clients refresh login calls over time so that we do not
            // create peak activity times while the load balanced webservers are shutting down and starting up.
            var delay = TimeSpan.FromMilliseconds(new Random(Guid.NewGuid().GetHashCode()).Next(1, 5000));
            try
            {
                // If this wait ends in TaskCanceledException, the catch below logs it and no loop
                // starts.
                await _taskFactory.Delay(delay, localTokenSource.Token);
                // The started task is not awaited, so the loop runs detached and only
                // localTokenSource ends it.
                _taskFactory.StartNew(async () =>
                {
                    _logService.Info($"RefreshLoginService.OnLogON: Task Started. SocketID is {socketId}.  Guid is {combinedEventId}");
                    while (!localTokenSource.IsCancellationRequested)
                    {
                        await RefreshLoginAndUpdateServerTimeDifference(localTokenSource, socketId);

                        // Waits synchronously through WaitAndHandleException, which blocks this
                        // background thread rather than the dispatcher; cancelling the token is
                        // what lets the while check end the loop.
                        _taskFactory.Delay(TimeSpan.FromMilliseconds(RefreshDelayMs), localTokenSource.Token).WaitAndHandleException();
                    }

                    _logService.Info($"RefreshLoginService.OnLogON: Task finished. SocketID is: {socketId}.  Guid is {combinedEventId}");
                });
            }
            catch (TaskCanceledException)
            {
                _logService.Info($"RefreshLoginService.OnLogON: Task canceled with cancellation token. SocketID is {socketId}.  Guid is {combinedEventId}");
            }
        }

        private string _socketId;

        /// <summary>
        /// Invoke only from dispatcher
        /// </summary>
        public void OnLogOff()
        {
            if (!_dispatcherProvider.Dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("This function needs to be invoked from dispatcher");
            }

            _logService.Info("Stopping RefreshLoginService.RefreshWorker");
            // Emptying the id makes OnSystemTimeChanged skip any refresh until the next OnLogOn.
            _socketId = string.Empty;
            RefreshTaskCancellationTokenSource?.Cancel();
            RefreshTaskCancellationTokenSource?.Dispose();
            // With the property nulled, a repeated call, such as Dispose after OnLogOff, finds
            // null and the ?. operators skip Cancel and Dispose.
            RefreshTaskCancellationTokenSource = null;
        }

        /// <summary>
        /// Returns false when no user info is cached or no server time came back, leaving
        /// ServerTime and ServerRoundtripMs unchanged; otherwise it stores both and forwards the
        /// time.
        /// </summary>
        private async Task<bool> RefreshLoginAndUpdateServerTimeDifference(CancellationTokenSource source, string socketId)
        {
            if (_userInfoCacheService?.Value == null)
            {
                return false;
            }

            var (serverTime, roundtripMs) = await RefreshLogin(source, socketId);

            if (serverTime == null)
            {
                return false;
            }

            ServerTime = serverTime.Value;
            ServerRoundtripMs = roundtripMs;

            _logService.Info($"UTC user clock is {DateTime.UtcNow}, server clock is {serverTime.Value}, roundtrip time is {ServerRoundtripMs}ms.");

            // Passes the server's time of day in ms since midnight, together with the local UTC
            // now. Example: 13:45:10.250 gives 49,510,250.
            _warningToneService.UpdateServerTime(Convert.ToInt64(serverTime.Value.TimeOfDay.TotalMilliseconds), DateTime.UtcNow);

            return true;
        }

        /// <summary>
        /// Tries the POST up to four times until status 200, waiting 0, 200, 400 and 600 ms before
        /// attempts one to four. The time is non-null only for a 200 reply whose Data ends in a
        /// value that converts; failures before that point return (null, 0).
        /// </summary>
        private async Task<(DateTime? serverTime, long serverRoundtripMs)> RefreshLogin(CancellationTokenSource source, string socketId)
        {
            if (_userInfoCacheService.Value == null)
            {
                return (null, 0);
            }

            Dictionary<string, string> postData = new Dictionary<string, string>()
            {
                {"cmd", "refreshLogin"},
                {"sessionId", _userInfoCacheService.Value.SessionId},
                {"socketId", socketId}
            };

            StatusResponse<long> statusResponse = null;

            long roundtripMs = 0;
            Stopwatch sw = new Stopwatch();

            try
            {
                const int MaximumRetries = 4;
                const int MillisecondsBackoffBetweenRetries = 200;
                int retryNumber = 0;
                // statusResponse starts null, and null?.Status != 200 is true, so the first
                // attempt always runs.
                while (retryNumber < MaximumRetries && statusResponse?.Status != 200)
                {
                    await Task.Delay(retryNumber * MillisecondsBackoffBetweenRetries).ConfigureAwait(false);
                    sw.Restart();

                    statusResponse = await _restCallService.PostAsync<long>(postData, 
                                                        "Error on Deserializing result from refreshLogin Rest call",
                                                        cancellationTokenSource: source)
                                                        .ConfigureAwait(false);
                    sw.Stop();

                    // Only the last attempt's duration is kept; earlier attempts and the backoff
                    // waits are not counted.
                    roundtripMs = sw.ElapsedMilliseconds;

                    retryNumber++;
                }
            }
            catch (TaskCanceledException e)
            {
                // Picks warning or error from the current RefreshTaskCancellationTokenSource
                // property, not from the source argument.
                if (RefreshTaskCancellationTokenSource?.IsCancellationRequested ?? false)
                {
                    _logService.Warn($"RefreshLoginService: RefreshLogin interrupted by intentional cancellation. Last successful refresh: {_restCallService.ConnectionProvider.LastServerTimeSync}");
                }
                else
                {
                    _logService.Error($"RefreshLoginService: RefreshLogin threw {e}. Last successful refresh: {_restCallService.ConnectionProvider.LastServerTimeSync}");
                }

                return (null, 0);
            }
            catch (Exception e)
            {
                _logService.Error($"RefreshLoginService: RefreshLogin threw {e}");
                return (null, 0);
            }

            // Reached when all four attempts ended with a non-200 status or a null response.
            if (statusResponse?.Status != 200)
            {
                _logService.Error(
                    $"Error occurred during update auth token timestamp {statusResponse?.StatusMsg ?? "No Status Response"}. Last successful refresh: {_restCallService.ConnectionProvider.LastServerTimeSync}");
                return (null, 0);
            }

            _logService.Info($"OK Response from RefreshLogin", Loggers.Diagnostics);

            // The sync is recorded on any 200 reply, even when no usable server time follows.
            _restCallService.ConnectionProvider.ServerTimeSynced();

            // The server time comes from the last element of Data; a null or empty list or a
            // trailing zero means no time.
            if (statusResponse.Data != null && statusResponse.Data.Any() && statusResponse.Data.Last() != 0)
            {
                long unixTimeStamp = statusResponse.Data.Last();
                DateTime? serverTimeMaybe = ConvertFromUnixTimeStamp(unixTimeStamp);

                if (serverTimeMaybe == null)
                {
                    _logService.Error($"Unable to parse server time. unixTimeStamp={unixTimeStamp}. Last successful refresh: {_restCallService.ConnectionProvider.LastServerTimeSync}");
                }
                // sw is already stopped, so this equals roundtripMs; if conversion failed, the
                // time is null and the caller treats the refresh as failed.
                return (serverTimeMaybe, sw.ElapsedMilliseconds);
            }

            return (null, 0);
        }

        /// <summary>
        /// Converts a given Unix time in ms to DateTime in UTC
        /// </summary>
        /// <param name="unixTimeStamp">In milliseconds, since 1970</param>
        /// <returns>UTC time</returns>
        public static DateTime? ConvertFromUnixTimeStamp(long unixTimeStamp)
        {
            try
            {
                var dateTime = DateTimeExtensions.UnixDefaultDateTime;

                return dateTime.AddMilliseconds(unixTimeStamp);
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        /// <summary>
        /// Calls OnLogOff, so it has to run on the dispatcher or it throws
        /// InvalidOperationException.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                OnLogOff();
            }
        }
    }
}
