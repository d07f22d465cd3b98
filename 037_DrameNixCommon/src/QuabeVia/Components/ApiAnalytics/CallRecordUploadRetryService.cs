/*
 * Runs a background loop that re-sends call records stored in the Call_Record_Upload_Retries table
 * of the queue database. Initialize starts the loop on the thread pool. Each pass reads the rows
 * still under the retry limit and posts them one at a time through the call record HTTP client. A
 * pass stops at the first failed upload and then waits with a doubling delay. A successful upload
 * removes its row and, once the recording queue no longer refers to the file, its .wav file; every
 * attempt also raises a recording notification. Retry counters are reset when the queue database
 * opens a connection, when the server becomes available again and during cleanup, and OnLogOff
 * cancels the loop.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace QuabeVia.Components.ApiAnalytics
{
    public class CallRecordUploadRetryService : ICallRecordUploadRetryService, IDisposable
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ICallRecordNotificationService _callRecordNotificationService;
        /// <summary>
        /// Upper bound on UploadTries; RetryFailedUploads skips rows at or above it until a reset
        /// sets the counters back to zero.
        /// </summary>
        private readonly int _retryUploadCount;
        /// <summary>
        /// Base delay passed to Thread.Sleep, which takes milliseconds; it is also the first step
        /// of the doubling backoff in RepeatUntilCancelled.
        /// </summary>
        private readonly int _retryUploadInterval;
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly IRecordingQueueDatabaseManager _recordingQueueDatabaseManager;
        /// <summary>
        /// Only read in the RecordingServerAvailable setter to detect a change from false to true;
        /// RetryFailedUploads clears it directly so the next report of availability causes a
        /// counter reset.
        /// </summary>
        private bool _recordingServerAvailable;
        private readonly ICallRecordHttpClient _callRecordHttpClient;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly ISystemIOService _io;
        /// <summary>
        /// Directory that TryDelete joins with file names; it is set only by Initialize.
        /// </summary>
        private string _recordingPath;
        /// <summary>
        /// Initialize replaces this source and OnLogOff cancels it, which ends the background loop.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Set by CleanupUploadRetries so the upload loop in RetryFailedUploads leaves at its next
        /// row while orphan rows are deleted and counters reset.
        /// </summary>
        private bool PauseProcessing { get; set; }

        public CallRecordUploadRetryService(
            ILogService logService,
            IDatabaseQueueManager databaseQueueManager,
            IRecordingQueueDatabaseManager recordingQueueDatabaseManager,
            IUserPreferenceCacheService userPreferenceCacheService,
            ICallRecordHttpClient callRecordHttpClient,
            ICallRecordNotificationService callRecordNotificationService,
            ISystemIOService io,
            IRecordingLocationService recordingLocationService,
            IAppSettingsService appSettingsService)
        {
            _logService = logService;
            _databaseQueueManager = databaseQueueManager;
            _recordingQueueDatabaseManager = recordingQueueDatabaseManager;
            _userPreferenceCacheService = userPreferenceCacheService;
            _callRecordHttpClient = callRecordHttpClient;
            _callRecordNotificationService = callRecordNotificationService;
            _io = io;
            _recordingLocationService = recordingLocationService;

            // Both settings are nullable; when they are not configured, the delay falls back to
            // 3000 and the retry limit to 5.
            _retryUploadInterval = appSettingsService.Get(IntegerAppSetting.CALL_RECORD_UPLOAD_RETRY_SECONDS) ?? 3000;
            _retryUploadCount = appSettingsService.Get(IntegerAppSetting.CALL_RECORD_UPLOAD_RETRY_COUNT) ?? 5;
        }

        /// <summary>
        /// When local recording is off, no retry loop starts and no connection-open handler is
        /// attached. Otherwise any earlier token source is cancelled and disposed before a new one
        /// is created, so only the newest loop keeps running.
        /// </summary>
        public void Initialize(string recordingPath)
        {
            if (!_userPreferenceCacheService.CallAnalytics.IsLocalRecordingEnabled())
            {
                return;
            }

            _recordingPath = recordingPath;
            // Whenever the queue database opens a connection, all retry counters go back to zero,
            // so rows that hit the limit are tried again.
            _databaseQueueManager.ConnectionOpen += ResetUploadRetryCount;

            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();

            var token = _cancellationTokenSource.Token;
            Task.Run(() => RepeatUntilCancelled(RetryFailedUploads, token), token);
        }

        public bool RecordingServerAvailable
        {
            set
            {
                // Counters are reset only on a change from unavailable to available; repeated true
                // values leave them alone.
                if (!_recordingServerAvailable && value)
                {
                    ResetUploadRetryCount();
                }

                _recordingServerAvailable = value;
            }
        }

        /// <summary>
        /// Runs the action over and over on the calling thread. A true result keeps the base delay
        /// and restarts the backoff; a false result doubles the delay for each failure in a row.
        /// With a base of 3000, five failures in a row sleep 3000, 6000, 12000, 24000 and 48000,
        /// then the counter wraps to 1 and the sequence starts again. Cancellation is checked only
        /// at the top of a pass, so a sleep already under way runs to its end.
        /// </summary>
        private void RepeatUntilCancelled(Func<bool> action, CancellationToken token)
        {
            var currentRetryCount = 1;
            while (true)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    double retryInterval;
                    var success = action.Invoke();

                    if (success)
                    {
                        currentRetryCount = 1;
                        retryInterval = _retryUploadInterval;
                    }
                    else
                    {
                        // keep retrying with exponential backoff from the configured retryUploadInterval
                        retryInterval = currentRetryCount <= 5
                            ? _retryUploadInterval * Math.Pow(2, currentRetryCount - 1)
                            : _retryUploadInterval;

                        currentRetryCount = currentRetryCount < 5 ? currentRetryCount + 1 : 1;
                    }

                    // Convert.ToInt32 turns the double back into milliseconds; the longest delay
                    // is 16 times the base value.
                    Thread.Sleep(Convert.ToInt32(retryInterval));
                }
                catch (OperationCanceledException)
                {
                    // An OperationCanceledException, whether from the token or thrown by
                    // RetryFailedUploads, is the only way out of the loop.
                    break;
                }
                catch(Exception ex)
                {
                    // Other exceptions are logged and the next pass starts at once, because the
                    // sleep sits inside the try.
                    new LogEventBuilder(_logService)
                        .Message("CallUploadRetryService cancellation exception")
                        .Exception(ex)
                        .Error();
                }                
            }
        }

        /// <summary>
        /// Returns false only when an upload attempt failed, which tells RepeatUntilCancelled to
        /// back off. An empty table, a pause request, a database error or a full run of successful
        /// uploads all return true.
        /// </summary>
        private bool RetryFailedUploads()
        {
            // Throwing here instead of returning makes RepeatUntilCancelled leave its loop once
            // the database manager is disposed or the token is cancelled.
            if (_databaseQueueManager.IsDisposed || _cancellationTokenSource.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }

            try
            {
                // Get failed call record uploads
                var anyMaxTries = _databaseQueueManager.Query<int>(
                        $"SELECT EXISTS(SELECT Id FROM Call_Record_Upload_Retries WHERE uploadtries >= @RetryUploadCount)",
                        new { RetryUploadCount = _retryUploadCount })
                    .First() > 0;

                // Only the ids of rows still under the limit are read here; each row is loaded in
                // full inside the loop, so payloads are read one at a time.
                var retryMediaIds = _databaseQueueManager.Query<int>(
                    $"SELECT Id FROM Call_Record_Upload_Retries WHERE UploadTries < @RetryUploadCount",
                    new { RetryUploadCount = _retryUploadCount }).ToList();

                // When every remaining row has reached the limit there is nothing to send, so the
                // server is marked unavailable; the next true given to RecordingServerAvailable
                // then resets the counters.
                if (retryMediaIds.Count == 0 && anyMaxTries)
                {
                    _recordingServerAvailable = false;
                    return true;
                }

                // Rows are sent one by one, and the first failed upload ends the pass, so later
                // rows wait for the next pass after the backoff delay.
                foreach (var retryMediaId in retryMediaIds)
                {
                    if (PauseProcessing)
                    {
                        return true;
                    }

                    var callRecordData = _databaseQueueManager.Query<CallRecordUploadRetry>
                        (@"SELECT Id,
                                UploadTries,
                                CrType,
                                CallRecord,
                                FileBytes,
                                FileName
                            FROM Call_Record_Upload_Retries
                            WHERE Id = @id",
                            new { id = retryMediaId }).FirstOrDefault();

                    // A row can vanish between the id query and this read, for example through
                    // cleanup; such a row is logged and skipped.
                    if (callRecordData == null)
                    {
                        new LogEventBuilder(_logService)
                            .Message("Unable to fetch from Call_Record_Upload_Retries")
                            .Property("id", retryMediaId.ToString())
                            .Info();
                        continue;
                    }

                    // A row with no file bytes is removed from the table, along with any matching
                    // .wav file.
                    if (callRecordData.FileBytes.Length == 0)
                    {
                        DeleteRecordingFile(callRecordData);
                    }

                    if (RetryUpload(callRecordData))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService)
                    .Message("Unable to retrieve retry records from the local database.")
                    .Exception(ex)
                    .Error();
            }

            return true;
        }

        /// <summary>
        /// Posts one record and returns true when it must be retried: the response was missing or
        /// unsuccessful, or the call threw. Each failure raises UploadTries both in the table and
        /// in memory, and reaching the limit is logged. Whatever the outcome, the finally block
        /// reports the attempt to the notification service.
        /// </summary>
        private bool RetryUpload(CallRecordUploadRetry cr)
        {
            HttpResponseMessage response = null;
            bool retryNeeded = false;

            try
            {
                // Send to API
                response = _callRecordHttpClient.PostAsync(cr, false).Result;
                if (response != null && response.IsSuccessStatusCode)
                {
                    new LogEventBuilder(_logService)
                       .Message("Upload Retry Successful for file")
                       .Property("file", cr.FileName)
                       .Info();

                    // Success removes the table row and may also delete the local .wav file.
                    DeleteRecordingFile(cr);
                }
                else
                {
                    retryNeeded = true;
                    IncrementUploadCounter(cr);

                    if (cr.UploadTries >= _retryUploadCount)
                    {
                        new LogEventBuilder(_logService)
                       .Message("Max Retry count reached for file")
                       .Property("file", cr.FileName)
                       .Property("count", cr.UploadTries.ToString())
                       .Error();
                    }
                }
            }
            catch (Exception ex)
            {
                retryNeeded = true;
                IncrementUploadCounter(cr);

                if (cr.UploadTries >= _retryUploadCount)
                {
                    new LogEventBuilder(_logService)
                   .Message("Max Retry count reached for file")
                   .Property("file", cr.FileName)
                   .Property("count", cr.UploadTries.ToString())
                   .Exception(ex)
                   .Error();
                }
            }
            finally
            {
                try
                {
                    // hash the recording file so we can look it up when adding the call record
                    var hashString = string.Empty;
                    // The MD5 of the payload is written as lowercase hex with no dashes:
                    // BitConverter gives "0A-1B-..." and the result is "0a1b...", 32 characters
                    // for the 16-byte hash.
                    using (var md5 = MD5.Create())
                    {
                        var hashHex = BitConverter.ToString(md5.ComputeHash(cr.FileBytes));
                        hashString = hashHex.Replace("-", "").ToLower();
                    }

                    // With no response, because the post threw or returned null, the notification
                    // carries 500 and "Unknown Error". Otherwise it carries the real status code
                    // and the response body, on success too.
                    var statusCode = (int)(response == null ? HttpStatusCode.InternalServerError : response.StatusCode);
                    var errMessage = response?.Content?.ReadAsStringAsync().Result ?? "Unknown Error";

                    // Waits on the notification task; a false result or an exception is only
                    // logged and never changes the return value.
                    if (!_callRecordNotificationService.AddRecordingNotification(cr.FileName, hashString, statusCode, errMessage, _userPreferenceCacheService.CallAnalytics.LocalRecordingUri).Result)
                    {
                        new LogEventBuilder(_logService)
                        .Message("Failed to create call record")
                        .Property("file", cr.FileName)
                        .Error();
                    }
                }
                catch (Exception ex)
                {
                    new LogEventBuilder(_logService)
                        .Message("Failed to create call record")
                        .Property("file", cr.FileName)
                        .Exception(ex)
                        .Error();
                }
            }

            return retryNeeded;
        }

        /// <summary>
        /// The in-memory UploadTries goes up only after the UPDATE runs without throwing, which
        /// keeps it equal to the stored value that RetryUpload compares with the limit.
        /// </summary>
        private void IncrementUploadCounter(CallRecordUploadRetry cr)
        {
            try
            {
                var incrementSql = $"UPDATE Call_Record_Upload_Retries SET UploadTries = UploadTries + 1 WHERE Id=@Id";

                using (var cmd = _databaseQueueManager.CreateCommand(incrementSql))
                {
                    cmd.Parameters.Add("@Id", System.Data.DbType.Int64).Value = cr.Id;
                    _databaseQueueManager.ExecuteNonQuery(cmd);
                    cr.UploadTries++;
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService)
                    .Message("Unable to increment upload counter")
                    .Property("UcId", cr.Id.ToString())
                    .Exception(ex)
                    .Error();
            }
        }

        /// <summary>
        /// Deletes a file under the recording path through the IO strategy the location service
        /// currently returns; a false result and any exception are logged, never thrown.
        /// </summary>
        private void TryDelete(string fileName)
        {
            var fullname = _io.PathCombine(_recordingPath, fileName);
            try
            {
                var result = _recordingLocationService.GetIoStrategy().Delete(fullname);
                if (result)
                {
                    new LogEventBuilder(_logService)
                        .Message("TryDelete success. Deleted file")
                        .Property("filename", fileName)
                        .Property("fullname", fullname)
                        .Info();
                }
                else
                {
                    new LogEventBuilder(_logService)
                        .Message("TryDelete FAILED to delete file.")
                        .Property("filename", fileName)
                        .Property("fullname", fullname)
                        .Error();
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService)
                    .Message("TryDelete FAILED to delete file.")
                    .Property("filename", fileName)
                    .Property("fullname", fullname)
                    .Exception(ex)
                    .Error();
            }
        }

        /// <summary>
        /// Deletes the retry row, then, only if a row was actually removed, the .wav file with the
        /// same base name; for a row named rec1.dat that is rec1.wav under the recording path.
        /// </summary>
        private void DeleteRecordingFile(CallRecordUploadRetry cr)
        {
            try
            {
                _logService.Info($"deleting from Call_Record_Upload_Retries Id={cr.Id} filename={cr.FileName}", Loggers.File);
                var sql = $"DELETE FROM Call_Record_Upload_Retries WHERE Id=@Id";

                int numRowsDeleted = 0;
                using (var cmd = _databaseQueueManager.CreateCommand(sql))
                {
                    cmd.Parameters.Add("@Id", System.Data.DbType.Int64).Value = cr.Id;
                    numRowsDeleted = _databaseQueueManager.ExecuteNonQuery(cmd);
                }

                if (numRowsDeleted > 0)
                {
                    _logService.Info($"deleted from Call_Record_Upload_Retries Id={cr.Id} filename={cr.FileName}", Loggers.File);
                    // delete the file if it is audio (filename does not match tb_WaveFile.PathName)
                    // wait for the queue to finish processing before deleting the file
                    var exists = _recordingQueueDatabaseManager.Query<int>($"SELECT Count(Id) FROM RecordingFileQueue WHERE Path LIKE '%'||@FileName||'%'", new { FileName = cr.FileName }).First() > 0;
                    // Any RecordingFileQueue row whose Path contains the file name anywhere counts
                    // as a match, and then the .wav is not deleted here.
                    if (!exists)
                    {
                        var waveFile = _io.PathChangeExtension(cr.FileName, ".wav");
                        TryDelete(waveFile);

                        new LogEventBuilder(_logService)
                            .Message("Recording metadata deleted for filename")
                            .Property("filename", cr.FileName)
                            .Info();
                    }
                    else
                    {
                        _logService.Info($"RecordingFileQueue yet to be processed filename={cr.FileName}", Loggers.File);
                    }
                }
            }
            catch(Exception ex)
            {
                new LogEventBuilder(_logService)
                    .Message("Could not delete recording file")
                    .Property("filename", cr.FileName)
                    .Exception(ex)
                    .Error();
            }
        }

        /// <summary>
        /// Sets every UploadTries to zero so rows that reached the limit are picked up again; the
        /// warning is logged only when the table has rows. Errors are logged and swallowed, which
        /// matters because this also runs as the ConnectionOpen handler.
        /// </summary>
        private void ResetUploadRetryCount()
        {
            try
            {
                var retryCount = _databaseQueueManager.Query<int>("SELECT count(Id) FROM Call_Record_Upload_Retries").FirstOrDefault();
                if (retryCount > 0)
                {
                    new LogEventBuilder(_logService)
                        .Message("Upload retry count reset")
                        .Property("count", retryCount.ToString())
                        .Warn();
                }

                _databaseQueueManager.ExecuteNonQuery($"UPDATE Call_Record_Upload_Retries SET UploadTries = 0");
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService)
                    .Message("Could not reset upload retry count")
                    .Exception(ex)
                    .Error();
            }

        }

        /// <summary>
        /// Acts only when the storage strategy is SYNC_CALL_RECORDS. Pausing and then sleeping two
        /// seconds gives a running pass time to reach its PauseProcessing check before rows are
        /// deleted. The finally clears the pause even when cleanup throws.
        /// </summary>
        public void CleanupUploadRetries()
        {
            try
            {
                if (GetUploadStrategy() == RecordingStorage.SYNC_CALL_RECORDS)
                {
                    PauseProcessing = true;
                    Thread.Sleep(TimeSpan.FromSeconds(2));
                    DeleteOrphanRecordingFiles();
                    ResetUploadRetryCount();
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService)
                    .Message("Could not delete recording file")
                    .Exception(ex)
                    .Error();
            }
            finally
            {
                PauseProcessing = false;
            }
        }

        /// <summary>
        /// Deletes rows whose CallRecord text, after spaces and double quotes are removed and the
        /// text is lowercased, contains usernumber:n/a or connectionid:n/a. For example
        /// "UserNumber": "N/A" becomes usernumber:n/a and matches. Only table rows are removed; no
        /// files are touched.
        /// </summary>
        private void DeleteOrphanRecordingFiles()
        {
            try
            {
                // clean-up Call_Record_Upload_Retries, normal clean-up are not robust enough
                new LogEventBuilder(_logService)
                    .Message("deleting Orphaned recording files from Call_Record_Upload_Retries")
                    .Info();
                var sql = "DELETE FROM Call_Record_Upload_Retries where LOWER(REPLACE(REPLACE(CallRecord,' ', ''),'\"','')) LIKE '%usernumber:n/a%' or LOWER(REPLACE(REPLACE(CallRecord,' ', ''),'\"','')) LIKE '%connectionid:n/a%'";
                _databaseQueueManager.ExecuteNonQuery(sql);
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService)
                    .Message("Could not delete orphaned recording files")
                    .Exception(ex)
                    .Error();
            }
        }

        /// <summary>
        /// Returns NONE when the preference service or its General section is null, or when voice
        /// recording is off; otherwise the call analytics setting decides.
        /// </summary>
        private RecordingStorage GetUploadStrategy()
        {
            if (_userPreferenceCacheService?.General == null ||
                !_userPreferenceCacheService.General.VoiceRecording)
            {
                // Recording OFF
                return RecordingStorage.NONE;
            }

            return _userPreferenceCacheService.CallAnalytics.GetRecordingStorage();
        }

        /// <summary>
        /// The loop notices the cancellation at its next check, after any sleep under way; the
        /// ConnectionOpen subscription stays until Dispose.
        /// </summary>
        public void OnLogOff()
        {
            _cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Returns the file names of all retry rows, including those at the limit, or an empty
        /// sequence when the query throws.
        /// </summary>
        public IEnumerable<string> RecordingNames()
        {
            try
            {
                var recordingFileNames = _databaseQueueManager.Query<string>(
                    $"SELECT FileName FROM Call_Record_Upload_Retries");

                return recordingFileNames;
            }
            catch(Exception ex)
            {
                new LogEventBuilder(_logService)
                    .Message("Unable to fetch retry recording file names")
                    .Exception(ex)
                    .Error();
            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Only detaches the ConnectionOpen handler added in Initialize; the loop itself is stopped
        /// through OnLogOff.
        /// </summary>
        public void Dispose()
        {
            _databaseQueueManager.ConnectionOpen -= ResetUploadRetryCount;
        }
    }
}
