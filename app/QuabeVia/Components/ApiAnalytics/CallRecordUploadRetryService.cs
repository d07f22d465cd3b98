/*
 * Runs a background loop that re-posts failed call record uploads kept in the local
 * Call_Record_Upload_Retries table. Initialize starts the loop on a worker task when local
 * recording is enabled. RepeatUntilCancelled calls RetryFailedUploads and sleeps with an
 * exponential backoff whenever an upload fails. A successful post deletes the row and, when the
 * file is no longer queued, the matching .wav file. A failed post increments the row's UploadTries
 * until the configured limit excludes it. The counters are reset when the database connection
 * opens, when the server becomes available again, and by CleanupUploadRetries.
 * CleanupUploadRetries first pauses the loop and purges rows carrying "N/A" placeholders. OnLogOff
 * ends the loop through the shared cancellation source.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using Polly;
using Polly.Registry;
using Polly.Retry;
using Polly.Wrap;
using System.Data.SQLite;
using NLog.Filters;
using DrameNix.Common.Components.ApplicationConfiguration;
using C9Logging.Contracts;

namespace QuabeVia.Components.ApiAnalytics
{
    public class CallRecordUploadRetryService : ICallRecordUploadRetryService, IDisposable
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ICallRecordNotificationService _callRecordNotificationService;
        /// <summary>
        /// Rows whose UploadTries has reached this value are no longer picked up, until a reset
        /// sets every counter back to zero.
        /// </summary>
        private readonly int _retryUploadCount;
        /// <summary>
        /// Base sleep in milliseconds between loop passes, doubled on each consecutive failure by
        /// RepeatUntilCancelled.
        /// </summary>
        private readonly int _retryUploadInterval;        
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly IRecordingQueueDatabaseManager _recordingQueueDatabaseManager;
        /// <summary>
        /// Only written, by the RecordingServerAvailable setter and by RetryFailedUploads; it lets
        /// the setter detect a change from unavailable to available.
        /// </summary>
        private bool _recordingServerAvailable;
        private readonly ICallRecordHttpClient _callRecordHttpClient;
        private readonly IRecordingMetadataService _recordingMetadataService;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private ISystemIOService _io;
        private string _recordingPath;
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Set by CleanupUploadRetries so RetryFailedUploads stops between rows while rows are
        /// purged and counters reset.
        /// </summary>
        private bool PauseProcessing { get; set; } = false;

        /// <summary>
        /// This service will retry failed media file uploads from the local uploads table from
        /// within the client database file.
        /// </summary>
        public CallRecordUploadRetryService(
            ILogService logService,
            IDatabaseQueueManager databaseQueueManager,
            IRecordingQueueDatabaseManager recordingQueueDatabaseManager,
            IUserPreferenceCacheService userPreferenceCacheService,
            ICallRecordHttpClient callRecordHttpClient,
            ICallRecordNotificationService callRecordNotificationService,
            ISystemIOService io,
            IRecordingMetadataService recordingMetadataService,
            IRecordingLocationService recordingLocationService,
            IUserInfoCacheService userInfoCacheService)
        {
            _logService = logService;
            _databaseQueueManager = databaseQueueManager;
            _recordingQueueDatabaseManager = recordingQueueDatabaseManager;
            _userPreferenceCacheService = userPreferenceCacheService;
            _callRecordHttpClient = callRecordHttpClient;

            _callRecordNotificationService = callRecordNotificationService;
            _io = io;
            _recordingMetadataService = recordingMetadataService;
            _recordingLocationService = recordingLocationService;
            _userInfoCacheService = userInfoCacheService;

            var uploadRetryInterval = ConfigurationManager.AppSettings.Get("LocalRecordingFileUploadInterval");
            // A setting that is present but not an integer makes int.Parse throw, so the service
            // fails to construct.
            _retryUploadInterval = string.IsNullOrEmpty(uploadRetryInterval)
                ? 3000 // Retries in 3 secs up to 6 times 3, 3, 6, 12, 24, 48
                : int.Parse(uploadRetryInterval);

            var retryCount = ConfigurationManager.AppSettings.Get("LocalRecordingFileUploadRetries");
            _retryUploadCount = string.IsNullOrEmpty(retryCount)
                ? 5
                : int.Parse(retryCount);
        }

        public void Initialize(string recordingPath)
        {
            // When local recording is disabled, nothing is subscribed and no loop starts.
            if (!_userPreferenceCacheService.CallAnalytics.IsLocalRecordingEnabled())
            {
                return;
            }

            // Later joined with each row's FileName by TryDelete.
            _recordingPath = recordingPath;

            // Every newly opened database connection zeroes all retry counters.
            _databaseQueueManager.ConnectionOpen += ResetUploadRetryCount;

            // Cancelling the previous source stops an earlier loop at its next cancellation check,
            // before a new one starts.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            var token = _cancellationTokenSource.Token;

            // Passing the token means the task never starts if cancellation was requested first.
            Task.Run(() =>
            {
                RepeatUntilCancelled(RetryFailedUploads, token);
            }, token);
        }

        /// <summary>
        /// Write-only. A change from false to true resets the counters, so rows that had reached
        /// the limit are tried again.
        /// </summary>
        public bool RecordingServerAvailable
        {
            set
            {
                if (!_recordingServerAvailable && value)
                {
                    ResetUploadRetryCount();
                }

                _recordingServerAvailable = value;
            }
        } 

        /// <summary>
        /// Repeats the action to fail and after each failure a backoff delay is implemented starting at the
        /// _uploadRetryInterval interval and exponentially continuing for (# of tries)*(2^(attemptCount-1)). 
        /// The cycle repeats ad infinitum until the action returns true at which point the attempts and delay are reset.
        /// </summary>
        private void RepeatUntilCancelled(Func<bool> action, CancellationToken token)
        {
            // The sequence never passes 5: failures sleep 1x, 2x, 4x, 8x and 16x the interval,
            // then attempt wraps to 1. With the 3000 ms default that is 3, 6, 12, 24, 48 seconds,
            // repeating.
            var attempt = 1;
            while (true)
            {
                try
                {
                    // Cancellation is checked only here and inside RetryFailedUploads, so a cancel
                    // during Thread.Sleep takes effect once the sleep ends, up to 16 intervals
                    // later.
                    token.ThrowIfCancellationRequested();
                    double delay;
                    // true means "no backoff": a success or nothing to do. It resets the sequence
                    // and sleeps one plain interval.
                    if (action.Invoke())
                    {
                        attempt = 1;
                        delay = _retryUploadInterval;
                    }
                    else
                    {
                        delay = attempt <= 5
                            ? _retryUploadInterval * Math.Pow(2, attempt - 1)
                            : _retryUploadInterval;

                        attempt = attempt >= 5 ? 1 : ++attempt;
                    }
                    Thread.Sleep(Convert.ToInt32(delay));
                }
                catch (OperationCanceledException)
                {
                    // Both this check and RetryFailedUploads throw OperationCanceledException,
                    // which is the only way out of the loop.
                    break;
                }
                catch (Exception ex)
                {
                    // Other exceptions are logged and the loop continues at once, since the sleep
                    // is skipped for that pass.
                    _logService.Error(ex);
                }
            }
        }

        /// <summary>
        /// We want to stop retrying after the first failure and restart after the backoff period
        /// has elapsed so we return false to stop continuing through the rest of the records.
        /// Also means recently retried uploads will also have a chance to succeed first.
        /// </summary>
        private bool RetryFailedUploads()
        {
            // Thrown outside the try so it reaches RepeatUntilCancelled and ends the loop. The
            // field holds the latest source, so an older loop also stops when a new one has been
            // started.
            if (_databaseQueueManager.IsDisposed || _cancellationTokenSource.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }
            try
            {
                // Checks whether any row has used up its tries, to tell apart an empty table from
                // one where only exhausted rows remain.
                var anyMaxTries = _databaseQueueManager
                                      .Query<int>("SELECT EXISTS(SELECT Id FROM Call_Record_Upload_Retries WHERE uploadtries >= @RetryUploadCount)", new { RetryUploadCount = _retryUploadCount }).First() > 0;

                var ids = _databaseQueueManager.Query<int>("SELECT Id FROM Call_Record_Upload_Retries WHERE UploadTries < @RetryUploadCount", new { RetryUploadCount = _retryUploadCount }).ToList();

                // Clearing the field directly skips the setter's reset, so a later
                // RecordingServerAvailable = true is seen as a change and revives the exhausted
                // rows.
                if (ids.Count == 0 && anyMaxTries)
                {
                    _recordingServerAvailable = false;
                    return true;
                }

                // Ids are read up front. Each row is re-fetched by id, since it may have been
                // deleted in the meantime, which is the null case below.
                foreach (var id in ids)
                {
                    // Returns true so the loop waits one normal interval while
                    // CleanupUploadRetries works.
                    if (PauseProcessing)
                    {
                        return true;
                    }

                    var cr = _databaseQueueManager
                                     .Query<CallRecordUploadRetry>("SELECT Id, UploadTries, CrType, CallRecord, FileBytes, FileName FROM Call_Record_Upload_Retries WHERE Id = @id", new { id })
                                     .FirstOrDefault();

                    if (cr == null)
                    {
                        _logService.Info(string.Format("Unable to fetch from Call_Record_Upload_Retries for id={0}", id));
                        continue;
                    }

                    // Rows with no file content are removed without posting.
                    if (cr.FileBytes.Length == 0)
                    {
                        DeleteRecordingFile(cr);
                        continue;
                    }

                    // true from RetryUpload means the post failed. Returning false stops this pass
                    // at the first failure and makes the loop back off.
                    if (RetryUpload(cr))
                    {
                        return false;
                    }

                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to retrieve retry records from the local database.");
            }
            return true;
        }

        /// <summary>
        /// RETURNS a bool indicating whether we should back off further processing providing the backoff is > our default interval
        /// Will return true on failure.
        /// </summary>
        /// <param name="cr"></param>
        /// <returns></returns>
        private bool RetryUpload(CallRecordUploadRetry cr)
        {
            HttpResponseMessage res = null;
            var backoff = false;
            try
            {
                // Blocks the loop thread until the post completes.
                res = _callRecordHttpClient.PostAsync(cr, false).Result;
                if (res != null && res.IsSuccessStatusCode)
                {
                    //delete if successful
                    _logService.Info("Upload Retry Successful for file=" + cr.FileName);
                    DeleteRecordingFile(cr);
                }
                else
                {
                    //increment upload tries after retry            
                    backoff = true;
                    // Also bumps the in-memory count, so the check below sees it. With a limit of
                    // 5 and UploadTries 4, the count becomes 5, the error is logged and the row is
                    // skipped from then on.
                    IncrementUploadCounter(cr);
                    if (cr.UploadTries >= _retryUploadCount)
                    {
                        _logService.Error(string.Format("Max Retry count={0} reached for file={1}", cr.UploadTries, cr.FileName));
                    }
                }
            }
            catch (Exception ex)
            {
                //increment upload counter if failed 
                //log instead of returning bool
                backoff = true;
                IncrementUploadCounter(cr);
                if (cr.UploadTries >= _retryUploadCount)
                {
                    _logService.Error(string.Format("Max retry count={0} reached for file={1} error={2}", cr.UploadTries, cr.FileName, ex.Message));
                }
            }
            finally
            {
                // Runs after every attempt, successful or not, so each try produces a recording
                // notification.
                try
                {
                    string md5Hash;
                    using (var md5 = MD5.Create())
                    {
                        // Lowercase hex MD5 of the file bytes, 32 characters with the dashes
                        // removed.
                        md5Hash = BitConverter.ToString(md5.ComputeHash(cr.FileBytes)).Replace("-", "").ToLower();
                    }

                    var response = res?.Content?.ReadAsStringAsync().Result;
                    // With no response at all, the notification reports status 500 and "Unknown
                    // Error".
                    var statusCode = (int)(res == null ? HttpStatusCode.InternalServerError : res.StatusCode);
                    var resultDesc = response ?? "Unknown Error";

                    if (!_callRecordNotificationService.AddRecordingNotification(cr.FileName, md5Hash, statusCode, resultDesc, _userPreferenceCacheService.CallAnalytics.LocalRecordingUri).Result)
                    {
                        _logService.Error("Failed to create call record, filename=" + cr.FileName);
                    }
                }
                catch (Exception ex)
                {
                    _logService.Error(ex, "Failed to create call record, filename=" + cr.FileName);
                }
            }

            return backoff;
        }

        /// <summary>
        /// The in-memory count rises only after the database update succeeds; on failure the error
        /// is logged and the count stays the same.
        /// </summary>
        private void IncrementUploadCounter(CallRecordUploadRetry cr)
        {
            try
            {
                var sql =
                    "UPDATE Call_Record_Upload_Retries SET UploadTries = UploadTries + 1 WHERE Id=@Id";
                using (var command = _databaseQueueManager.CreateCommand(sql))
                {
                    command.Parameters.Add("@Id", DbType.Int64).Value = cr.Id;
                    _databaseQueueManager.ExecuteNonQuery(command);
                    cr.UploadTries += 1;
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $" ** Unable to increment upload counter for UcId= {cr.Id}.");
            }
        }

        private void TryDelete(string fileName)
        {
            // Files are resolved under the path given to Initialize and deleted through the
            // recording location service's current IO strategy; failures are logged, never thrown.
            var path = _io.PathCombine(_recordingPath, fileName);
            try
            {
                if (_recordingLocationService.GetIoStrategy().Delete(path))
                {
                    _logService.Info("Deleted filename=" + fileName + " fullname=" + path);
                }
                else
                {
                    _logService.Error("FAILED to delete filename=" + fileName + " fullname=" + path);
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "FAILED to delete filename=" + fileName + " fullname=" + path);
            }
        }

        /// <summary>
        /// Need to remove the main recording file in addition to this one.
        /// Remove the queue entry first so both will not be actioned.
        /// </summary>
        /// <param name="cr"></param>
        private void DeleteRecordingFile(CallRecordUploadRetry cr)
        {
            try
            {
                _logService.Info($"deleting from Call_Record_Upload_Retries Id={cr.Id} filename={cr.FileName}", Loggers.UploadFile);

                var sql = "DELETE FROM Call_Record_Upload_Retries WHERE Id=@Id";

                var record_retry_deleted = false;
                using (var command = _databaseQueueManager.CreateCommand(sql))
                {
                    command.Parameters.Add("@Id", DbType.Int64).Value = cr.Id;
                    // Success means at least one row was removed; the file cleanup below depends
                    // on it.
                    record_retry_deleted = _databaseQueueManager.ExecuteNonQuery(command) > 0;
                }
                if (record_retry_deleted)
                {
                    _logService.Info($"deleted from Call_Record_Upload_Retries Id={cr.Id} filename={cr.FileName}", Loggers.UploadFile);

                    //check and delete inprocess file queue
                    const string selectRecordingQueueQuery = @"SELECT Count(Id) FROM RecordingFileQueue WHERE Path LIKE '%'||@FileName||'%'";
                    // Substring match of FileName against queued paths. A positive count means the
                    // recording is still waiting to be processed, so its file is kept.
                    var inqueue = _recordingQueueDatabaseManager.Query<int>(selectRecordingQueueQuery, new { FileName = cr.FileName }).First();

                    if (inqueue <= 0)
                    {
                        // The name is given a .wav extension before deletion, so "call1.mp3"
                        // deletes "call1.wav" under the recording path.
                        var metadataFileName = _io.PathChangeExtension(cr.FileName, ".wav");
                        TryDelete(metadataFileName);
                        _logService.Info("Recording metadata deleted filename=" + cr.FileName);
                    }
                    else
                    {
                        _logService.Info("RecordingFileQueue yet to be processed filename=" + cr.FileName, Loggers.UploadFile);
                    }
                }

            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Could not delete recording file with . " + ex.Message);
            }
        }

        /// <summary>
        /// Setting every UploadTries to 0 puts exhausted rows back into the query
        /// RetryFailedUploads uses to pick rows. It runs on connection open, on server recovery and
        /// in CleanupUploadRetries.
        /// </summary>
        private void ResetUploadRetryCount()
        {
            try
            {
                //CallRecordUploadRetry
                var rowCount = _databaseQueueManager.Query<int>("SELECT count(Id) FROM Call_Record_Upload_Retries").FirstOrDefault();
                if (rowCount > 0)
                {
                    _logService.Warn($"Call_Record_Upload_Retries rowcount={rowCount}");
                }
                _databaseQueueManager.ExecuteNonQuery("UPDATE Call_Record_Upload_Retries SET UploadTries = 0");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Could not reset upload retry counts. " + ex.Message);
            }
        }


        /// <summary>
        /// Deletes orphaned retries and resets the upload counters when recordings are stored on the local server.
        /// </summary>
        public void CleanupUploadRetries()
        {
            try
            {
                // Does nothing unless voice recording is on and storage is Local;
                // GetUploadStrategy returns Unset otherwise.
                if (GetUploadStrategy() != RecordingStorage.Local)
                {
                    return;
                }

                PauseProcessing = true;
                // The pause flag is read only between rows, so this wait gives the loop time to
                // reach that check; a post already running is not interrupted.
                Thread.Sleep(TimeSpan.FromSeconds(2));

                DeleteOrphanRecordingFiles();

                ResetUploadRetryCount();
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Could not delete recording file with . " + ex.Message);
            }
            finally
            {
                // Always cleared, so a failed cleanup cannot leave the loop paused.
                PauseProcessing = false;
            }
        }

        private void DeleteOrphanRecordingFiles()
        {
            try
            {
                _logService.Info("deleting Orphaned recording files from Call_Record_Upload_Retries ");

                // Spaces and double quotes are stripped and the text lowercased, so "UserNumber":
                // "N/A" matches usernumber:n/a. The same "N/A" placeholder is what ProcessOrphan
                // puts into UserNumber.
                var sql_delete = @"DELETE FROM Call_Record_Upload_Retries where LOWER(REPLACE(REPLACE(CallRecord,' ', ''),'""','')) LIKE '%usernumber:n/a%' or LOWER(REPLACE(REPLACE(CallRecord,' ', ''),'""','')) LIKE '%connectionid:n/a%'";
                _databaseQueueManager.ExecuteNonQuery(sql_delete);

            }
            catch (Exception e)
            {
                _logService.Error("Could not delete orphaned recording files with . " + e.Message);
            }
        }

        private RecordingStorage GetUploadStrategy()
        {
            // Unset, which makes CleanupUploadRetries return early, when preferences are missing
            // or voice recording is off.
            if (_userPreferenceCacheService?.General == null || !_userPreferenceCacheService.General.VoiceRecording)
            {
                return RecordingStorage.Unset;
            }
            return _userPreferenceCacheService.CallAnalytics.GetRecordingStorage();
        }

        public void OnLogOff()
        {
            // The loop stops at its next check; the subscription to ConnectionOpen stays until
            // Dispose.
            _cancellationTokenSource?.Cancel();
        }

        public IEnumerable<string> RecordingNames()
        {
            try
            {
                return _databaseQueueManager.Query<string>("SELECT FileName FROM Call_Record_Upload_Retries");
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to fetch retry recording file names. " + e.Message);
            }

            // Returned after a logged failure, so callers get an empty sequence instead of an
            // exception.
            return Enumerable.Empty<string>();
        }

        public void Dispose()
        {
            // Removes the handler added by Initialize; it does not cancel the running loop.
            _databaseQueueManager.ConnectionOpen -= ResetUploadRetryCount;
        }
    }
}
