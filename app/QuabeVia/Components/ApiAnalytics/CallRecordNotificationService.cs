/*
 * Keeps reconcile notifications about recording uploads in a local retry table and drains that
 * table by posting each row through the REST call service. AddRecordingNotification inserts a row
 * and then awaits a drain that takes one row at a time. Each row is deleted on success or has its
 * try count raised on failure, until no eligible row remains or an error occurs. A cancellation
 * source, replaced on login and cancelled on logoff, bounds the drain, and an in-progress flag
 * stops a second drain from starting while one is looping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using Prism.Events;
using C9Logging.Contracts;

namespace QuabeVia.Components.ApiAnalytics
{
    public class CallRecordNotificationService : ICallRecordNotificationService
    {
        private readonly ILogService _logService;
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly IRestCallService _restCallService;

        private readonly ITaskFactory _taskFactory;
        /// <summary>
        /// Replaced on each login and set to null on logoff. AddRecordingNotification hands the
        /// current value to the drain, so a null source means the loop runs without a cancellation
        /// check.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// True while a drain is looping; guards ProcessCallRecordNotificationsAsync against
        /// starting again.
        /// </summary>
        private bool _isProcessing;

        public CallRecordNotificationService(ILogService logService, IDatabaseQueueManager databaseQueueManager,
            IRestCallService restCallService, IEventAggregator eventAggregator, ITaskFactory taskFactory)
        {
            _logService = logService;
            _databaseQueueManager = databaseQueueManager;
            _restCallService = restCallService;
            _taskFactory = taskFactory;
            eventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLogin);
        }   
        /// <summary>
        /// Returns true only when a new row was inserted and the drain after it completed. A row
        /// dropped by INSERT OR IGNORE, a null command or any exception gives false.
        /// </summary>
        public async Task<bool> AddRecordingNotification(string fileName, string md5Checksum, 
            int localStorageResponseCode, string localStorageResponseText, string localStorageUrl)
        {
            bool success = false;
            string hostName = null;
            string localStorageIp = null;
            try
            {
                hostName = System.Net.Dns.GetHostName();
                // Fallback value stored when the URL cannot be parsed or its host cannot be
                // resolved.
                localStorageIp = "Unknown"; 
                try
                {
                    Uri uri = new Uri(localStorageUrl);
                    // Only the first resolved address is kept; e.g. for a host with two addresses,
                    // just the first is recorded.
                    localStorageIp = System.Net.Dns.GetHostAddresses(uri.Host)[0].ToString();
                }
                catch (Exception e)
                {
                    _logService.Error(e, "Unable to get IP Address for LocalStorage: " + localStorageUrl);
                }

                string sql = $@"INSERT OR IGNORE INTO Call_Record_Notification_Retries(HostName, ResponseCode, ResponseText, RecordingServerUrl, RecordingServerIp, FileName, Checksum)
                              VALUES (@hostName, @localStorageResponseCode, @localStorageResponseText,
                                      @localStorageUrl, @localStorageIp, @fileName, @md5Checksum)";
                // Disposed when the try scope ends.
                using var saveFileCommand = _databaseQueueManager.CreateCommand(sql);
                if (saveFileCommand == null)
                {
                    return false;
                }

                saveFileCommand.Parameters.AddWithValue("@hostName", hostName);
                saveFileCommand.Parameters.AddWithValue("@localStorageResponseCode", localStorageResponseCode);
                saveFileCommand.Parameters.AddWithValue("@localStorageResponseText", localStorageResponseText ?? "");
                saveFileCommand.Parameters.AddWithValue("@localStorageUrl", localStorageUrl ?? "");
                saveFileCommand.Parameters.AddWithValue("@localStorageIp", localStorageIp);
                saveFileCommand.Parameters.AddWithValue("@fileName", fileName ?? "");
                saveFileCommand.Parameters.AddWithValue("@md5Checksum", md5Checksum ?? "");

                // INSERT OR IGNORE affects 0 rows when a constraint drops the row, so zero is
                // treated as not added.
                if (_databaseQueueManager.ExecuteNonQuery(saveFileCommand) > 0)
                {
                    _logService.Info($"added recording notification to the Call_Record_Notification_Retries database for filename={fileName} httpstatusCode={localStorageResponseCode} httpStatusText={localStorageResponseText}", default(Loggers), Loggers.PerformanceTest);
                    // The caller waits for this whole drain, which may be many uploads. A
                    // cancellation here throws into the catch below, so the method returns false
                    // even though the row was stored.
                    await ProcessCallRecordNotificationsAsync(_cts);
                    success = true;
                }
                else
                {
                    _logService.Error("Unable to add to Call_Record_Notification_Retries filename=" + fileName);
                }
            }
            catch (Exception e)
            {
                var errorText = $"hostName={hostName} localStorageResponseCode={localStorageResponseCode} localStorageResponseText=\"{localStorageResponseText}\" localStorageUrl={localStorageUrl} localStorageIp={localStorageIp} fileName={fileName} md5Checksum={md5Checksum}";
                _logService.Error(e, "Unable to add recording notification to the Call_Record_Notification_Retries table: "+errorText);
            }
            return success;
        }

        /// <summary>
        /// Cancels and disposes a live source from the previous session before creating a fresh
        /// one, so a drain started under the old login stops at its next check.
        /// </summary>
        public void OnLogin(UserInfo userInfo)
        {
            if (_cts?.IsCancellationRequested == false)
            {
                _cts?.Cancel();
                _cts?.Dispose();
            }

            _cts = new CancellationTokenSource();
        }

        /// <summary>
        /// After logoff the field is cleared until the next login creates a new source.
        /// </summary>
        public void OnLogOff()
        {
            // A source that is already cancelled is left in the field as it is.
            if (_cts?.IsCancellationRequested == false)
            {
                _cts?.Cancel();
                _cts?.Dispose();
                _cts = null;
            }
        }

        //continues to call ProcessCallRecordNotifications until it returns/Completed or it fails(throws exception)
        private async Task ProcessCallRecordNotificationsAsync(CancellationTokenSource cts)
        {
            // Skips when a drain is already looping. The flag is only set after the first row has
            // been handled, and the finally clears it however the loop ends.
            if (!_isProcessing)
            {
                try
                {
                    // Each pass handles one row and returns true. A pass returns false when no row
                    // is eligible or it threw, which ends the loop.
                    while (await ProcessCallRecordNotifications(cts))
                    {
                        _isProcessing = true;
                        // Throwing here ends the drain; _isProcessing is reset below either way.
                        cts?.Token.ThrowIfCancellationRequested();
                    }
                }
                finally
                {
                    _isProcessing = false;
                }
            }
        }
        
        /// <summary>
        /// One pass fetches a row with fewer than 5 tries and uploads it. The row is then deleted
        /// on success or has its tries raised on failure. Returns true when a row was handled
        /// either way.
        /// </summary>
        private async Task<bool> ProcessCallRecordNotifications(CancellationTokenSource cts)
        {
            bool success = false;
            try
            {
                // Rows that have reached 5 tries are left out, so they stop being retried until a
                // success resets the counts.
                var record = _databaseQueueManager
                    .Query<CallRecordNotification>("SELECT * FROM Call_Record_Notification_Retries WHERE UploadTries < 5 LIMIT 1")
                    .FirstOrDefault();
                
                if (record == null)
                {
                    return false;
                }
                
                var uploadSuccess = await UploadToC9RecServer(record, cts);
                
                if (uploadSuccess)
                {
                    using (var command = _databaseQueueManager.CreateCommand("DELETE FROM Call_Record_Notification_Retries WHERE Id=@Id"))
                    {
                        command.Parameters.Add("@Id", System.Data.DbType.Int64).Value = record.Id;
                        _databaseQueueManager.ExecuteNonQuery(command);
                    }
                    
                    // After any success every row's count goes back to 0, so exhausted rows become
                    // eligible again; e.g. a row stuck at 5 tries is retried on the next pass.
                    _databaseQueueManager
                        .ExecuteNonQuery("UPDATE Call_Record_Notification_Retries SET UploadTries=0 WHERE UploadTries <> 0"); 
                }
                else
                {
                    using (var command = _databaseQueueManager.CreateCommand("UPDATE Call_Record_Notification_Retries SET UploadTries=UploadTries+1 WHERE Id=@Id"))
                    {
                        command.Parameters.Add("@Id", System.Data.DbType.Int64).Value = record.Id;
                        _databaseQueueManager.ExecuteNonQuery(command);
                    }
                }

                success = true;
            }
            catch (Exception e)
            {
                _logService.Error(e, "ERROR processing call record notification has failed.");
            }

            return success;
        }

        /// <summary>
        /// Posts one row as a reconcile request and reports true only for a 2xx status. On 429 it
        /// pauses 15 seconds before returning false, so the row's count still rises. Any other
        /// status or any exception also gives false.
        /// </summary>
        private async Task<bool> UploadToC9RecServer(CallRecordNotification notification, CancellationTokenSource cts)
        {
            bool successFlag = false;

            Dictionary<string, string> payload = new Dictionary<string, string>
                            {
                                { "cmd", "reconcile" },
                                { "action", "call" },
                                { "file", notification.FileName },
                                { "md5sum", notification.Checksum },
                                { "httpStatus", notification.ResponseCode },
                                { "httpText", notification.ResponseText },
                                { "userHostname", notification.HostName },
                                { "ip", notification.RecordingServerIp },
                                { "timestamp", notification.TimeStamp.ToIso(true) },
                            };

            try
            {
                _logService.Info(payload.ToQueryString(false));
                var output = await _restCallService.PostAsync<CrnResponse>(
                    payload,
                    "Failed to upload Call Record Notification", true, null, false, false, null, null, cts);

                if (output.Status >= 200 && output.Status <= 299)
                {
                    successFlag = true;
                    _logService.Info("posted recording notification for " + notification.FileName + " to rest call service.");
                }
                else if (output.Status == 429)
                {
                    _logService.Info("recording upload for " + notification.FileName + " failed due to too many requests. Pausing upload processing.");
                    // If the source is cancelled during the pause, this throws. The exception is
                    // caught below and the attempt counts as failed.
                    await _taskFactory.Delay(TimeSpan.FromSeconds(15), cts.Token);
                }
            }
            catch (System.Net.WebException e)
            {
                _logService.Error(e, $"ERROR upload of call record notification has failed. file={notification.FileName} with error status={e.Status}.");
                successFlag = false;
            }
            catch (Exception e)
            {
                _logService.Error(e, "ERROR upload of call record notification has failed. file=" + notification.FileName);
                successFlag = false;
            }

            return successFlag;
        }
    }
}
