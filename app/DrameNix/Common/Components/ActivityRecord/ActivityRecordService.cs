/*
 * Keeps a per-user queue of activity records in the database service and uploads it from a
 * background loop tied to the login session. OnLogin refreshes the user name and recording storage
 * mode, then starts a long-running task that waits for any earlier loop, resets the retry table
 * and processes batches of up to 20 records until the session token is cancelled. Add passes new
 * records to the database service, and the loop later reads them from there. Each record is posted
 * with a checksum of its notes and is deleted only when the server answers 200 and echoes that
 * checksum; otherwise it stays queued and its in-memory attempt count grows. OnLogOff cancels the
 * session and returns the loop task, which keeps draining for up to 30 seconds before it stops.
 */
using MineTra.Contracts.Gateway.Models;
using C9Logging.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Checksum;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway.Models;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using HttpStatusCode = System.Net.HttpStatusCode;

namespace DrameNix.Common.Components.ActivityRecord
{
    public class ActivityRecordService : IActivityRecordStringService
    {
        private readonly ILogService _logService;
        private readonly IDbActivityRecordService _dbActivityRecordService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IChecksumService _checksumService;
        private readonly IRefreshLoginService _refreshLoginService;
        private readonly IAssemblyService _assemblyService;
        private readonly IRestCallService _restCallService;
        private readonly ITaskFactory _taskFactory;

        private const string CMD = "cmd";
        private const string AR = "ar";
        private const string ACTION = "action";
        private const string ACTIVITY = "activity";
        private const string TYPE = "type";
        private const string SOURCE = "source";
        private const string NOTE = "note";
        private const string MD5SUM = "md5sum";
        /// <summary>
        /// Passed as the retry count to every PostAsync call.
        /// </summary>
        private const int RetryAttempts = 3;
        /// <summary>
        /// The loop waits this long only after a batch with no successes, so a backlog is worked
        /// through without pauses.
        /// </summary>
        private const int DelayBetweenBatchesMilliseconds = 5000;

        /// <summary>
        /// Attempt count and first attempt time per record id, passed to PostAsync as retry data. A
        /// new table is made for each loop task before its loop starts, so counts do not carry
        /// across sessions.
        /// </summary>
        private Dictionary<int, ActivityRecordRetry> _activeActivityRecordRetries;
        /// <summary>
        /// Belongs to the current session. At loop end it is set back to null only if it is still
        /// the same instance, so a newer login's source is not cleared.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Task of the most recently started loop; OnLogOff returns it and the next login waits on
        /// it.
        /// </summary>
        private Task _activityRecordProcessorTask;
        private string _userName;
        private ActivityRecordResponse _lastArResponse;
        /// <summary>
        /// Chosen at login and read by Add to decide whether a UAR entry is also written.
        /// </summary>
        private RecordingStorage _recordingStorage;

        public ActivityRecordService(ILogService logService, IDbActivityRecordService dbActivityRecordService, IUserPreferenceCacheService userPreferenceCacheService, IRestCallService restCallService, ITaskFactory taskFactory, IUserInfoCacheService userInfoCacheService, IChecksumService checksumService, IRefreshLoginService refreshLoginService,IAssemblyService assemblyService)
        {
            _logService = logService;
            _userInfoCacheService = userInfoCacheService;
            _checksumService = checksumService;
            _refreshLoginService = refreshLoginService;
            _assemblyService = assemblyService;
            _dbActivityRecordService = dbActivityRecordService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _restCallService = restCallService;
            _taskFactory = taskFactory;
        }

        /// <summary>
        /// True only while a source exists, is not cancelled and a task was started. After OnLogOff
        /// it is false even while the old loop drains, so a new login starts a new task. Once the
        /// loop clears the field, the null-conditional yields null, and null == false is also
        /// false.
        /// </summary>
        public bool IsJobRunning => _cancellationTokenSource?.IsCancellationRequested == false && _activityRecordProcessorTask != null;

        public void OnLogin()
        {
            // The user name and storage mode are refreshed on every login, even when the loop
            // keeps running, so Add uses the new values.
            _userName = _userInfoCacheService.Value.UserName;
            SetRecordingStorage();

            if (IsJobRunning)
            {
                _logService.Info("ActivityRecordService already running during login, leaving it in place");
                return;
            }

            _cancellationTokenSource = new CancellationTokenSource();
            // Locals hold this login's source and the prior task, so the closure compares against
            // this session and not against whatever the field holds later.
            var sessionTokenSource = _cancellationTokenSource;
            var previousTask = _activityRecordProcessorTask;

            LogDbActivityRecordCount();

            _activityRecordProcessorTask = _taskFactory.StartNew(
                _ =>
                {
                    // A previous loop may still be draining after log-off; wait so loops never overlap.
                    previousTask?.Wait();
                    // If a later login replaced the source while this task waited, the task exits
                    // without looping, so only the newest session's loop runs.
                    if (_cancellationTokenSource != sessionTokenSource)
                    {
                        return;
                    }
                    _activeActivityRecordRetries = new Dictionary<int, ActivityRecordRetry>();
                    // Blocking here keeps the task running through the drain phase, so the task
                    // returned by OnLogOff completes only after the drain.
                    ActivityRecordQueueProcessLoop(sessionTokenSource).Wait();
                },
                TaskCreationOptions.LongRunning);
        }

        public Task OnLogOff()
        {
            _logService.Info("ActivityRecordService: OnLogOff Started.");
            // Only signals the loop to stop. The returned task can still run up to 30 seconds of
            // drain plus any post in flight, and it is null if no login ever happened.
            _cancellationTokenSource?.Cancel();

            // Callers must apply their own timeout and ignore failure if this does not complete in time
            return _activityRecordProcessorTask;
        }

        public void Add(string userName, CallRecordType crType, string arType, string arSource, string notes, string connectionId, IEnumerable<FarEndUserBase> endUsers, string myGroupId, string buttonName = null, IActivityRecordNotes metadataNotes = null, SocketObjectRecorder recorder = null)
        {
            // For example, type=X, source=Y and notes a=1 give "type=X,source=Y,note={a=1}".
            var arInfo = $"type={arType},source={arSource},note={{{notes}}}";
            _logService.Debug(arInfo, Loggers.General, Loggers.ActivityRecord);

            if (recorder != null)
            {
                _logService.Info(recorder.GenerateMessage(arInfo, RecordedWhen.ActivityRecordGenerate), Loggers.Recording);
            }

            // Every call stores the record for the upload queue, whatever the storage mode.
            _dbActivityRecordService.AddV2(_userName, arType, notes, _recordingStorage, connectionId);
            
            // Only the modes that record locally also write the UAR entry, which the local
            // recording services read. Cloud-only users get just the queued activity record.
            if (_recordingStorage == RecordingStorage.RemoteOrCloud || _recordingStorage == RecordingStorage.RemoteOnly)
            {
                // A group id that does not parse, such as null or "abc", is stored as 0.
                _dbActivityRecordService.AddToUar(crType, _userName, arType, arSource, notes, endUsers, connectionId, buttonName, Int32.TryParse(myGroupId, out var groupId) ? groupId : 0, metadataNotes);
            }
        }

        private void SetRecordingStorage()
        {
            // With voice recording off, storage is Local whatever the analytics settings say. A
            // missing analytics section also falls back to Local.
            if (!_userPreferenceCacheService.General.VoiceRecording)
            {
                _recordingStorage = RecordingStorage.Local;
                return;
            }

            _recordingStorage = _userPreferenceCacheService.CallAnalytics?.GetRecordingStorage() ?? RecordingStorage.Local;
        }

        private void LogDbActivityRecordCount()
        {
            var activityRecordCount = _dbActivityRecordService.GetCount(_userName);
            // A count of 1000 or more is logged as a warning with an "or more" suffix. A smaller
            // count is logged as info.
            var countMessage = $"Activity_Records Count={activityRecordCount} {(activityRecordCount >= 1000 ? "or more" : string.Empty)}";
            _logService.Log(activityRecordCount >= 1000 ? LogLevel.Warning : LogLevel.Info, countMessage);
        }

        /// <summary>
        /// Every exception is caught inside the loop, so the main phase ends only when the session
        /// token is cancelled. An OperationCanceledException raised while the session is still
        /// live, for example from a REST timeout, is logged and the loop goes on.
        /// </summary>
        private async Task ActivityRecordQueueProcessLoop(CancellationTokenSource sessionTokenSource)
        {
            while (!sessionTokenSource.IsCancellationRequested)
            {
                try
                {
                    var successCount = await RunActivityRecordQueueAsync();
                    if (successCount == 0)
                    {
                        await _taskFactory.Delay(TimeSpan.FromMilliseconds(DelayBetweenBatchesMilliseconds), sessionTokenSource.Token);
                    }
                }
                catch (OperationCanceledException e)
                {
                    // Ignore if already cancelled, as this is the desired cancellation
                    if (!sessionTokenSource.IsCancellationRequested)
                    {
                        _logService.Error(e, "ActivityRecordService received cancellation request from unknown source(most likely rest timeout) - ignoring: " + e.Message);
                    }
                }
                catch (Exception e)
                {
                    _logService.Error(e, $"An error occured while processing AR. message=\"{e.Message}\"");
                }
            }

            // Uses a separate 30-second token, because the session token is already cancelled by
            // now.
            var logOffCancellationTokenSource = new CancellationTokenSource();

            try
            {
                _dbActivityRecordService.DeleteShoutDownStarts();

                logOffCancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(30));

                while (!logOffCancellationTokenSource.IsCancellationRequested)
                {
                    var itemsFound = _dbActivityRecordService.GetCount(_userName);
                    _logService.Info($"ActivityRecordService is processing any remaining items. Remaining Items {itemsFound}");

                    // Stops when the queue is empty or a whole batch has no successes. Otherwise
                    // it runs another batch until the 30 seconds pass. The token is not passed to
                    // the batch, so a post in flight finishes before the timeout is checked.
                    var allItemsProcessed = itemsFound == 0 || await RunActivityRecordQueueAsync() == 0;
                    if (allItemsProcessed)
                    {
                        break;
                    }
                }

                if (logOffCancellationTokenSource.IsCancellationRequested)
                {
                    _logService.Info($"ActivityRecordService processing of remaining items ended due to timeout. Remaining Items {_dbActivityRecordService.GetCount(_userName)}");
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, $"An error occured while processing AR during shutdown. message=\"{e.Message}\"");
            }
            finally
            {
                _logService.Info("DORBEDEX Reporting service stopped. ActivityRecordService is now stopped.");
                // Clearing the field makes IsJobRunning false. The check keeps a newer session's
                // source in place.
                if (_cancellationTokenSource == sessionTokenSource)
                {
                    _cancellationTokenSource = null;
                }
                sessionTokenSource.Dispose();
                logOffCancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// Reads up to 20 records and posts them one at a time, so the retry table is only touched
        /// from this single flow. Returns how many were accepted.
        /// </summary>
        private async Task<long> RunActivityRecordQueueAsync()
        {
            var activityRecords = _dbActivityRecordService.GetLatestActivityRecords(20).ToList();
            var successCount = 0;

            foreach (var activityRecord in activityRecords)
            {
                var attemptResponse = await ProcessActivityRecordAsync(activityRecord);
                if (attemptResponse.IsSuccess)
                {
                    successCount++;
                }
            }

            return successCount;
        }

        private async Task<ActivityRecordResponse> ProcessActivityRecordAsync(ActivityRecordEntity activityRecord)
        {
            // Reads the retry state before posting. A record that is not in the table starts at 0
            // attempts, with now as its first attempt time.
            var arRetryDetails = UpdateActivityRetries(activityRecord, out var originalAttemptTime);
            // The server must echo this checksum back for the upload to count as done.
            var md5Sum = _checksumService.ComputeChecksum(activityRecord.Notes);
            var arPostData = new Dictionary<string, string>
            {
                    { CMD, AR },
                    { ACTION, ACTIVITY },
                    { TYPE, activityRecord.ArType },
                    { SOURCE, activityRecord.ArSource },
                    { NOTE, activityRecord.Notes },
                    { MD5SUM, md5Sum }
            };
            // PostAsync retries up to 3 times. Each time the wait function runs, it records a
            // failed attempt and waits the server's rate-limit delay on a too-many-requests
            // result, or 10 ms otherwise.
            var response = await _restCallService.PostAsync<ActivityRecordValidation>(arPostData, "Error on Deserializing result from web activity record Rest service", true, retry: true, retryNonSuccessReturn: true, retries: RetryAttempts, waitFunc: (rateLimit, attempt, result) =>
            {
                AddOrUpdateRetry(activityRecord.Id, originalAttemptTime);

                if (result != null && result.IsTooManyRequests())
                {
                    return rateLimit;
                }
                return TimeSpan.FromMilliseconds(10);
            }, messageHeaderType: MessageHeaderType.ActivityRecord, pollyData: arRetryDetails);

            // Needs a non-null response with status 200 whose first data item carries our
            // checksum. No items gives a null checksum, which compares unequal.
            var success = response is { Status: (int)HttpStatusCode.OK } && md5Sum.Equals(response.Data.FirstOrDefault()?.Md5Sum);

            if (success)
            {
                _dbActivityRecordService.Delete(activityRecord.Id);
                _activeActivityRecordRetries.Remove(activityRecord.Id);
            }
            else
            {
                // The failed record stays in the database for a later batch. Its timestamp is
                // updated and one more attempt is counted, on top of any counted during the
                // retries.
                _dbActivityRecordService.UpdateActivityRecordTimeStamp(activityRecord.Id);
                AddOrUpdateRetry(activityRecord.Id, originalAttemptTime);
            }

            return new ActivityRecordResponse { IsSuccess = success };
        }

        /// <summary>
        /// Reads the stored attempt count and first attempt time, and changes nothing.
        /// </summary>
        private Dictionary<string, object> UpdateActivityRetries(ActivityRecordEntity activityRecord, out DateTime originalAttemptTime)
        {
            var currentActivityIdInRetries = _activeActivityRecordRetries.ContainsKey(activityRecord.Id);
            var retryAttempts = currentActivityIdInRetries
                ? _activeActivityRecordRetries[activityRecord.Id].Attempts
                : 0;
            originalAttemptTime = currentActivityIdInRetries
                ? _activeActivityRecordRetries[activityRecord.Id].OriginalAttemptTime
                : DateTime.Now;

            return new Dictionary<string, object>
            {
                { "retryAttempts", retryAttempts },
                { "originalAttemptTime", originalAttemptTime }
            };
        }

        /// <summary>
        /// Creates an entry with 1 attempt and the given first time, or adds 1 to an existing
        /// entry. It logs a warning each time.
        /// </summary>
        private void AddOrUpdateRetry(int id, DateTime originalAttemptTime)
        {
            if (_activeActivityRecordRetries.TryGetValue(id, out var value))
            {
                value.Attempts += 1;
            }
            else
            {
                _activeActivityRecordRetries.Add(id, new ActivityRecordRetry
                {
                    Attempts = 1,
                    OriginalAttemptTime = originalAttemptTime
                });
            }
            _logService.Warn($"Upload of AR {id} failed and will be retried, attempts={_activeActivityRecordRetries[id].Attempts}");
        }

        public Guid GetGuid()
        {
            // Returns a new random value on each call.
            return Guid.NewGuid();
        }

        /// <summary>
        /// Retry state kept in memory for one queued record.
        /// </summary>
        public class ActivityRecordRetry
        {
            public int Attempts { get; set; }
            public DateTime OriginalAttemptTime { get; set; }
        }

        public class ActivityRecordResponse
        {
            public bool IsSuccess { get; set; }
        }
    }

    /// <summary>
    /// Response item shape. Only Md5Sum is compared against the sent checksum.
    /// </summary>
    public class ActivityRecordValidation
    {
        public string Md5Sum { get; set; }
    }
}
