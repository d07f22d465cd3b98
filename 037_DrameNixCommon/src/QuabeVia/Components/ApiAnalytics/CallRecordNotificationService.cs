/*
 * Queues call record notifications in a local database table and drains that table by posting each
 * one as a reconcile command through the REST call service. AddRecordingNotification inserts a row
 * and then awaits a drain pass. The drain takes one row at a time, deletes it on success or bumps
 * its try count on failure, and stops once no row has fewer than five tries. Login events replace
 * the cancellation source that the drain observes, and OnLogOff cancels it.
 */
using Prism.Events;
using System.Threading;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.Concurrency;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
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
        /// Replaced on each login and passed to the drain; it stays null until the first
        /// LoginCompleted event.
        /// </summary>
        private CancellationTokenSource _cts;
        private bool _isProcessing;

        public CallRecordNotificationService(ILogService logService,
            IDatabaseQueueManager databaseQueueManager,
            IRestCallService restCallService, IEventAggregator eventAggregator, ITaskFactory taskFactory)
        {
            _logService = logService;
            _databaseQueueManager = databaseQueueManager;
            _restCallService = restCallService;
            _taskFactory = taskFactory;
            // Subscribes in the constructor, so the service must be constructed before
            // LoginCompleted is published for _cts to be created.
            eventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLogin);
        }

        /// <summary>
        /// Adds CRN response fields to the retry table to be asynchronously POST'd later
        /// </summary>
        public async Task<bool> AddRecordingNotification(string fileName, string md5Checksum,
            int localStorageResponseCode, string localStorageResponseText, string localStorageUrl)
        {
            var success = false;
            string hostName = null;
            string localStorageIp = null;
            try
            {
                // hostName identifies this machine. The recording server IP stays "Unknown" if the
                // URL is null, cannot be parsed, or resolves to no address.
                hostName = Dns.GetHostName();
                localStorageIp = "Unknown";
                try
                {
                    var uri = new Uri(localStorageUrl);
                    // Takes only the first resolved address; any failure here is logged and does
                    // not stop the insert.
                    localStorageIp = Dns.GetHostAddresses(uri.Host)[0].ToString();
                }
                catch (Exception ex)
                {
                    new LogEventBuilder(_logService).Message("Unable to get IP Address for LocalStorage").Property("localStorageUrl", localStorageUrl).Exception(ex).Error();
                }

                // INSERT OR IGNORE turns a row that conflicts with a table constraint into a
                // no-op, which shows up below as zero rows affected.
                var sql = @"INSERT OR IGNORE INTO Call_Record_Notification_Retries(HostName, ResponseCode, ResponseText, RecordingServerUrl, RecordingServerIp, FileName, Checksum)
                              VALUES (@hostName, @localStorageResponseCode, @localStorageResponseText,
                                      @localStorageUrl, @localStorageIp, @fileName, @md5Checksum)";

                using (var saveFileCommand = _databaseQueueManager.CreateCommand(sql))
                {
                    // A null command skips the insert silently, leaving success false with no log
                    // entry.
                    if (saveFileCommand != null)
                    {
                        saveFileCommand.Parameters.AddWithValue("@hostName", hostName);
                        saveFileCommand.Parameters.AddWithValue("@localStorageResponseCode", localStorageResponseCode);
                        // Null strings are stored as empty strings; the IP is never null at this
                        // point.
                        saveFileCommand.Parameters.AddWithValue("@localStorageResponseText", localStorageResponseText ?? "");
                        saveFileCommand.Parameters.AddWithValue("@localStorageUrl", localStorageUrl ?? "");
                        saveFileCommand.Parameters.AddWithValue("@localStorageIp", localStorageIp);
                        saveFileCommand.Parameters.AddWithValue("@fileName", fileName ?? "");
                        saveFileCommand.Parameters.AddWithValue("@md5Checksum", md5Checksum ?? "");

                        var rowsUpdated = _databaseQueueManager.ExecuteNonQuery(saveFileCommand);

                        if (rowsUpdated > 0)
                        {
                            new LogEventBuilder(_logService).Message(
                                    "added recording notification to the Call_Record_Notification_Retries database for filename=)")
                                .Property("fileName", fileName)
                                .Property(" httpstatusCode=", localStorageResponseCode.ToString())
                                .Property(" httpStatusText=", localStorageResponseText)
                                .Info(Loggers.Console, Loggers.File);

                            // Awaits a full drain of the queue, not just this row, so the caller
                            // waits until every pending notification is posted or has reached five
                            // tries.
                            await ProcessCallRecordNotificationsAsync(_cts);

                            success = true;
                        }
                        else
                        {
                            new LogEventBuilder(_logService).Message("Unable to add to Call_Record_Notification_Retries").Property("fileName", fileName).Error();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Unable to add recording notification to the Call_Record_Notification_Retries table").Property("hostName", hostName)
                    .Property("localStorageResponseCode", localStorageResponseCode.ToString())
                    .Property("localStorageResponseText", localStorageResponseText)
                    .Property("localStorageUrl", localStorageUrl)
                    .Property("localStorageIp", localStorageIp)
                    .Property("filaName", fileName)
                    .Property("md5Checksum", md5Checksum)
                    .Exception(ex).Error();
            }

            return success;
        }

        public void OnLogin(UserInfo userInfo)
        {
            // Cancels and disposes the previous source only if it is still live; a source already
            // cancelled by OnLogOff is just replaced.
            if (_cts?.IsCancellationRequested == false)
            {
                _cts?.Cancel();
                _cts?.Dispose();
            }
            _cts = new CancellationTokenSource();
        }

        public void OnLogOff()
        {
            // Leaves _cts set to the cancelled, disposed source until the next login. A drain
            // started in between throws at its cancellation check, and AddRecordingNotification
            // logs that and returns false even though the row is already stored.
            if (_cts?.IsCancellationRequested == false)
            {
                _cts?.Cancel();
                _cts?.Dispose();
            }
        }

        /// <summary>
        /// x1rec will send a Reconcile POST shortly after a recording is termed.  This method posts any failure to that normal reccile process
        /// so can be retried in the case of failure.
        /// </summary>
        private async Task ProcessCallRecordNotificationsAsync(CancellationTokenSource cts)
        {
            // This guard is a plain bool with no lock, so it only stops reentry from the same
            // flow. If the loop throws, the flag is still cleared before the exception leaves.
            if (_isProcessing)
                return;

            // hasMore is true after each pass that handled a row, whether the upload passed or
            // failed. It is false when the queue is empty or a pass threw.
            bool hasMore;
            try
            {
                do
                {
                    _isProcessing = true;
                    // Checked before every row, so a cancellation stops the loop between uploads
                    // and the exception goes to the caller.
                    cts?.Token.ThrowIfCancellationRequested();
                    hasMore = await ProcessCallRecordNotifications(cts);
                } while (hasMore);
            }
            finally
            {
                _isProcessing = false;
            }
        }

        private async Task<bool> ProcessCallRecordNotifications(CancellationTokenSource cts)
        {
            var success = false;
            try
            {
                // Picks any row still under five tries; with no ORDER BY, the database decides
                // which row comes first.
                var record = _databaseQueueManager.Query<CallRecordNotification>("SELECT * FROM Call_Record_Notification_Retries WHERE UploadTries < 5 LIMIT 1")
                    .FirstOrDefault();

                // An empty queue returns false, which ends the drain loop.
                if (record == null) return false;

                //check if the file passed or not
                
                if (await UploadToC9RecServer(record, cts))
                {
                    //delete by Id
                    using (var deleteCommand = _databaseQueueManager.CreateCommand("DELETE FROM Call_Record_Notification_Retries WHERE Id=@Id"))
                    {
                        deleteCommand.Parameters
                            .Add("@Id", System.Data.DbType.Int64).Value = record.Id;
                        _databaseQueueManager.ExecuteNonQuery(deleteCommand);
                    }
                    // A success resets every row's try count to zero, so rows that had reached
                    // five tries are picked up again. For example, a row stuck at 5 returns to the
                    // queue after any other row uploads.
                    _databaseQueueManager.ExecuteNonQuery("UPDATE Call_Record_Notification_Retries SET UploadTries=0 WHERE UploadTries <> 0");

                }
                else
                {
                    //increment retried count by Id
                    using (var populateSql = _databaseQueueManager.CreateCommand("UPDATE Call_Record_Notification_Retries SET UploadTries=UploadTries+1 WHERE Id=@Id"))
                    {
                        // A failed upload counts one try, and after five the row is no longer
                        // selected. Repeated failures therefore end the loop: two always-failing
                        // rows end it after ten passes.
                        populateSql.Parameters
                            .Add("@Id", System.Data.DbType.Int64).Value = record.Id;
                        _databaseQueueManager.ExecuteNonQuery(populateSql);
                    }
                }

                // Reached for both outcomes, so the loop keeps going; only an exception returns
                // false and stops it.
                success = true;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("ERROR processing call record notification has failed.").Exception(ex).Error();
            }

            return success;
        }

        /// <summary>
        /// Uploads the call record notification to DORBEDEX Recording Server (x1rec)
        /// </summary>
        private async Task<bool> UploadToC9RecServer(CallRecordNotification notification, CancellationTokenSource cts)
        {
            bool successFlag = false;
            // Form fields for the reconcile command, built from the stored row. The timestamp
            // comes from the row, not from the time of sending.
            var nvps = new Dictionary<string, string>
            {
                {"cmd", "reconcile"},
                {"action", "call"},
                {"file", notification.FileName},
                {"md5sum", notification.Checksum},
                {"httpStatus", notification.ResponseCode},
                {"httpText", notification.ResponseText},
                {"userHostname", notification.HostName},
                {"ip", notification.RecordingServerIp},
                {"timestamp", notification.TimeStamp.ToIso()}
            };
            try
            {
                new LogEventBuilder(_logService).Message(nvps.ToQueryString(false)).Info();
                // The REST call service chooses the endpoint; only the status on its response
                // decides the result here.
                var response = await _restCallService.PostAsync<CrnResponse>(nvps, "Failed to upload Call Record Notification", cts:cts);
                // Only a 2xx status counts as success. Any other status, including 429, returns
                // false and so increments the row's try count.
                if (response.Status >= 200 && response.Status <= 299)
                {
                    successFlag = true;
                    new LogEventBuilder(_logService).Message("posted recording notification to rest call service.").Property("FileName", notification.FileName).Info();
                }
                else if (response.Status == HttpResponseMessageExtension.HttpTooManyRequests)
                {
                    // On 429 the wait happens before returning, which holds up the whole drain
                    // loop for that time.
                    new LogEventBuilder(_logService).Message("recording upload failed due to too many requests. Pausing upload processing.")
                        .Property("fileName", notification.FileName).Info();
                    // Pause recording upload processing for 15 seconds if 429 has been detected.
                    await _taskFactory.Delay(TimeSpan.FromSeconds(15), cts.Token);
                }
            }
            catch (WebException ex)
            {
                // Both handlers log and return false, so the row's try count rises just as it does
                // for a non-2xx status.
                new LogEventBuilder(_logService).Message("ERROR upload of call record notification has failed")
                    .Property("fileName", notification.FileName)
                    .Exception(ex).Error();
                successFlag = false;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("ERROR upload of call record notification has failed")
                    .Property("fileName", notification.FileName)
                    .Exception(ex).Error();
                successFlag = false;
            }

            return successFlag;
        }
    }
}
