/*
 * Turns stored activity records into call records and uploads them from one long-lived background
 * loop, which OnLogin starts and OnLogOff stops. Each pass matches unmatched activity records to
 * call records keyed by UcId and Ts. It then uploads the call records that are ready through the
 * activity record upload service, with a growing back-off on transient failures. ProcessRecording
 * is public and not used by the loop: it uploads a recording file with the activity records of its
 * call records, or uploads the file alone once it has waited 15 minutes without any. Each
 * successful upload deletes the database rows and updates the recording indicator and compliance
 * expectation services so their state follows the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.RecordingIndicator;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Compliance;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using Newtonsoft.Json;

namespace DrameNix.Common.Components.ActivityRecord
{
    public class CallRecordManager : ICallRecordManager
    {
        private readonly ITaskFactory _taskFactory;
        private readonly ILogService _logService;
        /// <summary>
        /// OnLogin, OnLogOff and IsJobRunning share this source. OnLogOff sets it to null, so the
        /// loop counts as live only while the source is non-null and uncancelled and a task exists.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private readonly IDbActivityRecordService _dbActivityRecordService;
        private readonly IDbCallRecordService _dbCallRecordService;
        private readonly ISystemIOService _systemIoService;

        /// <summary>
        /// This is the loop task from the last OnLogin. It is kept after log off and returned by
        /// OnLogOff so the caller can wait for the final drain.
        /// </summary>
        private Task _activityRecordProcessorTask;
        /// <summary>
        /// The three URLs are refreshed on every OnLogin from the cached user API list. Each stays
        /// null when no entry has the matching name.
        /// </summary>
        private string _callRecordingUploadUrl;
        private string _activityRecordUploadUrl;
        private string _recordingOnlyUploadUrl;

        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ICallRecordingUploadService _callRecordingUploadService;
        private readonly IActivityRecordUploadService _activityRecordUploadService;
        private readonly IRecordingIndicatorService _recordingIndicatorService;
        private readonly IComplianceExpectedRecordingService _complianceExpectedRecordingService;

        public CallRecordManager(ITaskFactory taskFactory, ILogService logService,
            IDbActivityRecordService dbActivityRecordService, IDbCallRecordService dbCallRecordService,
            ISystemIOService systemIoService, IUserInfoCacheService userInfoCacheService,
            ICallRecordingUploadService callRecordingUploadService, IActivityRecordUploadService activityRecordUploadService,
            IRecordingIndicatorService recordingIndicatorService, IComplianceExpectedRecordingService complianceExpectedRecordingService)
        {
            _taskFactory = taskFactory;
            _logService = logService;
            _dbActivityRecordService = dbActivityRecordService;
            _dbCallRecordService = dbCallRecordService;
            _systemIoService = systemIoService;
            _userInfoCacheService = userInfoCacheService;
            _callRecordingUploadService = callRecordingUploadService;
            _activityRecordUploadService = activityRecordUploadService;
            _recordingIndicatorService = recordingIndicatorService;
            _complianceExpectedRecordingService = complianceExpectedRecordingService;
        }

        /// <summary>
        /// This is false after OnLogOff: the null source turns the left side into null == false,
        /// which is false.
        /// </summary>
        public bool IsJobRunning => _cancellationTokenSource?.IsCancellationRequested == false && _activityRecordProcessorTask != null;

        public void OnLogin()
        {
            _callRecordingUploadUrl = _userInfoCacheService.Value.Apis.FirstOrDefault(x => x.Name == "jrecFileUploadV3")?.Url;
            _activityRecordUploadUrl = _userInfoCacheService.Value.Apis.FirstOrDefault(x => x.Name == "jrecARsV3")?.Url;
            _recordingOnlyUploadUrl = _userInfoCacheService.Value.Apis.FirstOrDefault(x => x.Name == "jrecFileUploadOnlyV3")?.Url;

            // A login while the loop is still live keeps that loop, but the URLs above have
            // already been refreshed. A cancelled or null source falls through and starts a fresh
            // loop.
            if (_activityRecordProcessorTask != null)
            {
                if (_cancellationTokenSource?.IsCancellationRequested == false)
                {
                    new LogEventBuilder(_logService).Message("CallRecordManager already running during login, leaving it in place").Info();
                    return;
                }
            }

            _cancellationTokenSource = new CancellationTokenSource();

            // The lambda reads the field when the task runs, so the token comes from the source
            // created just above. LongRunning hints that the loop needs its own thread, because it
            // blocks.
            _activityRecordProcessorTask = _taskFactory.StartNew(_ =>
            {
                ActivityRecordQueueProcessLoop(_cancellationTokenSource.Token);
            }, TaskCreationOptions.LongRunning);
        }
       
        private void ActivityRecordQueueProcessLoop(CancellationToken cancellationToken)
        {
            // This starts at now so the first pass tries an upload straight away.
            DateTime nextCallRecordUploadsTryTime = DateTime.Now;
            int consecutiveTransientFailures = 0;

            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    bool didParseActivityRecords = ParseActivityRecordsToCallRecords(cancellationToken);

                    if (nextCallRecordUploadsTryTime <= DateTime.Now)
                    {
                        CallRecordUploadResult result = UploadCallRecords(cancellationToken);

                        if (result == CallRecordUploadResult.FailTransient)
                        {
                            // The back-off grows by 5 seconds for each consecutive transient
                            // failure, capped at 12. The third one in a row waits 15 seconds, and
                            // from the twelfth onward the wait stays at 60 seconds.
                            consecutiveTransientFailures = consecutiveTransientFailures >= 12 ? 12 : consecutiveTransientFailures + 1;
                            nextCallRecordUploadsTryTime = DateTime.Now.AddSeconds(consecutiveTransientFailures * 5);
                        }
                        else
                        {
                            consecutiveTransientFailures = 0;
                            // Any other failure, including the Fail returned when nothing is
                            // ready, retries after 5 seconds. Success allows another upload on the
                            // next pass.
                            nextCallRecordUploadsTryTime = result != CallRecordUploadResult.Success ? DateTime.Now.AddSeconds(5) : DateTime.Now;
                        }
                    }

                    // The 5-second sleep is skipped while there were unmatched activity records,
                    // so a backlog is parsed without pause.
                    if (!didParseActivityRecords)
                    {
                        _taskFactory.Delay(TimeSpan.FromSeconds(5), cancellationToken).Wait();
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged and the loop moves on to the next pass; only cancellation
                    // ends it.
                    new LogEventBuilder(_logService).Message("An error occured while processing Call Records.").Exception(e).Error();
                }
            }

            // After cancellation, one last parse and upload pass runs under a fresh token limited
            // to 30 seconds.
            CancellationTokenSource dispatchCancellationTokenSource = new CancellationTokenSource();

            try
            {
                new LogEventBuilder(_logService).Message("CallRecordService is processing any remaining items.").Info();
                // The token is checked only between records, so an upload already in progress is
                // not cut off and the drain can run past 30 seconds.
                dispatchCancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(30));

                ParseActivityRecordsToCallRecords(dispatchCancellationTokenSource.Token);
                UploadCallRecords(dispatchCancellationTokenSource.Token);

                if (dispatchCancellationTokenSource.IsCancellationRequested)
                {
                    new LogEventBuilder(_logService).Message("CallRecordService processing of remaining items ended due to timeout.").Info();
                }
            }
            catch (Exception e)
            {
                new LogEventBuilder(_logService).Message("An error occured while processing AR during shutdown.").Exception(e).Error();
            }
            finally
            {
                new LogEventBuilder(_logService).Message("CallRecordService stopped.").Info();
                dispatchCancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// Attempts to parse the supplied Activity record into a call record. If no call record is associated with the activity record a call record will be created.
        /// If a call record is found and the supplied activity record has a recording file or is a stopAR then the call record will be updated accordingly.
        /// </summary>
        /// <param name="activityRecord"></param>
        /// <returns></returns>
        public CallRecordParseResult ParseActivityRecord(IActivityRecord activityRecord)
        {
            // Call records are keyed by UcId and Ts, so all activity records from the same call
            // share one call record.
            ICallRecord callRecord = _dbCallRecordService.TryGetCallRecord(activityRecord.UcId, activityRecord.Ts);

            if (callRecord == null)
            {
                // If the insert fails, the activity record is not marked matched and None is
                // returned.
                if (!_dbCallRecordService.AddCallRecord(activityRecord.C9RefNum, activityRecord.UcId, activityRecord.Ts, activityRecord.IsStopAr(),
                    activityRecord.RecordingFile, activityRecord.GetUploadSource(), activityRecord.RecordingStorage))
                {
                    return CallRecordParseResult.None;
                }

                // The indicator receives the distinct recording files of all pending call records,
                // not just the new one.
                List<string> cloudRecordingFiles = _dbCallRecordService.GetAllPendingCallRecords().Select(r => r.RecordingFile).Distinct().ToList();

                if (cloudRecordingFiles.Any())
                {
                    _recordingIndicatorService.SetCallRecordList(cloudRecordingFiles);
                }

                _dbActivityRecordService.SetActivityRecordMatched(activityRecord.Id);
                return CallRecordParseResult.Create;
            }

            // Only the first recording file counts: a call record that already has a file ignores
            // any later ones.
            bool hasNewRecordingFile = string.IsNullOrEmpty(callRecord.RecordingFile) && !string.IsNullOrEmpty(activityRecord.RecordingFile);
            // A stop is applied once; a later stop for a call record that is already ready for
            // upload changes nothing.
            bool isStopAr = !callRecord.ReadyForUpload && activityRecord.IsStopAr();

            if (hasNewRecordingFile || isStopAr)
            {
                bool shouldUpdateUploadSource = hasNewRecordingFile && activityRecord.GetUploadSource() != callRecord.UploadSource;

                // Nulls are passed for the parts that are not changing. A file-only change passes
                // null for the ready flag, and a stop alone passes null for the file and the
                // source.
                if (!_dbCallRecordService.UpdateCallRecord(callRecord.Id, isStopAr ? true : default(bool?), hasNewRecordingFile ? activityRecord.RecordingFile : null, shouldUpdateUploadSource ? activityRecord.GetUploadSource() : default(UploadSource?)))
                {
                    return CallRecordParseResult.None;
                }
                else if (isStopAr)
                {
                    // callRecord holds the values read before the update. When one activity record
                    // brings both the first file and the stop, this check finds nothing, so the
                    // activity record's file is used.
                    if (!string.IsNullOrEmpty(callRecord.RecordingFile))
                    {
                        _recordingIndicatorService.SetReadyToUpload(callRecord.RecordingFile);
                    }
                    else if (!string.IsNullOrEmpty(activityRecord.RecordingFile))
                    {
                        _recordingIndicatorService.SetReadyToUpload(activityRecord.RecordingFile);
                    }
                }
            }

            // This is also reached when nothing changed, such as for a repeated activity record,
            // which is still marked matched and reported as Update.
            _dbActivityRecordService.SetActivityRecordMatched(activityRecord.Id);
            return CallRecordParseResult.Update;
        }

        /// <summary>
        /// Upload a recording along with its associated metadata. Deletes the recording's metadata from the Db when its upload succeeds.
        /// </summary>
        /// <param name="recording"></param>
        /// <returns>Returns Fail while the recording is recent and its metadata is missing or incomplete, otherwise the result of the upload.</returns>
        public CallRecordUploadResult ProcessRecording(RecordingFileQueueItem recording)
        {
            // Call records are found by the bare file name of the recording path, and their
            // activity records are gathered for the current user.
            List<ICallRecord> recordMetadata = _dbCallRecordService.TryGetCallRecordsForRecording(_systemIoService.PathGetFileName(recording.Path)).ToList();
            List<IActivityRecord> records = recordMetadata.SelectMany(cr => _dbActivityRecordService.GetAllArForCallRecord(cr.UcId, cr.Ts, _userInfoCacheService.Value.UserName)).ToList();

            if (!records.Any()) //recording-only upload
            {
                // A recording written less than 15 minutes ago waits for its metadata. One last
                // written 10 minutes ago returns Fail, while one written 16 minutes ago is
                // uploaded alone.
                if ((recording.LastFileWriteTime + TimeSpan.FromMinutes(15)) > DateTime.Now)
                {
                    return CallRecordUploadResult.Fail;
                }

                new LogEventBuilder(_logService).Message("Recording File has no associated Activity Records. Proceeding with Recording Only Upload")
                     .Property("Recording_File", recording.LogPath).Error();

                _recordingIndicatorService.SetReadyToUpload(recording.Path);

                // Result blocks until the upload finishes, and any exception it throws reaches the
                // caller wrapped in an AggregateException.
                CallRecordUploadResult recordingOnlyUploadResult = _callRecordingUploadService.Upload(_recordingOnlyUploadUrl, recording).Result;

                if (recordingOnlyUploadResult == CallRecordUploadResult.Success)
                {
                    // Call records that have no activity records for this user are deleted along
                    // with the recording; there are no activity records here to delete.
                    foreach (ICallRecord callRecord in recordMetadata)
                    {
                        _dbCallRecordService.DeleteCallRecord(callRecord.Id);
                    }

                    _recordingIndicatorService.MetadataProcessingFinished(recording.Path);
                }

                return recordingOnlyUploadResult;
            }
            else if (recordMetadata.Any(cr => !cr.ReadyForUpload))
            {
                // The same 15-minute grace applies when any call record still lacks its stop.
                // After that, the recording is uploaded with whatever metadata exists.
                if ((recording.LastFileWriteTime + TimeSpan.FromMinutes(15)) > DateTime.Now)
                {
                    return CallRecordUploadResult.Fail;
                }

                //should get here if buttons were released out of order
                new LogEventBuilder(_logService).Message("Recording File has incomplete call record at time of attempted upload. Proceeding with Recording Upload.")
                    .Property("Recording_File", recording.LogPath).Property("Notes", JsonConvert.SerializeObject(records.Select(ar => ar.Notes))).Warn();
            }

            _complianceExpectedRecordingService.AddMetadata(records);

            // The type of the first activity record stands for the whole upload, while the notes
            // of every activity record are sent.
            CallRecordUploadResult uploadResult = _callRecordingUploadService.Upload(_callRecordingUploadUrl, recording, records.First().ArType, records.Select(ar => ar.Notes)).Result;

            // On failure the database rows are kept, so a later call can retry the same recording.
            if (uploadResult != CallRecordUploadResult.Success)
            {
                return uploadResult;
            }

            foreach (ICallRecord callRecord in recordMetadata)
            {
                if (!string.IsNullOrEmpty(callRecord.RecordingFile))
                {
                    // The compliance expectation is removed by the stored file name without its
                    // extension.
                    string expectedRecordingFileName = Path.GetFileNameWithoutExtension(callRecord.RecordingFile);
                    _complianceExpectedRecordingService.RemoveRecordingExpectationByFilename(expectedRecordingFileName);
                }

                _dbCallRecordService.DeleteCallRecord(callRecord.Id);
                _dbActivityRecordService.DeleteActivityRecordsForCallRecord(callRecord.UcId, callRecord.Ts);
            }

            _recordingIndicatorService.MetadataProcessingFinished(recording.Path);

            return uploadResult;
        }

        /// <summary>
        /// Sets the upload source of the call records for the supplied recording file to CallRecord, so they are uploaded on their own.
        /// </summary>
        /// <param name="recordingFile"></param>
        /// <returns></returns>
        public bool SetCallRecordsUploadSourceToCallRecord(string recordingFile)
        {
            // Records already uploading on their own are excluded; the method returns false when
            // nothing was left to switch.
            List<ICallRecord> callRecords = _dbCallRecordService.TryGetCallRecordsForRecording(recordingFile)
                .Where(cr => cr.UploadSource != UploadSource.CallRecord).ToList();

            if (!callRecords.Any())
            {
                return false;
            }

            foreach (ICallRecord callRecord in callRecords)
            {
                _dbCallRecordService.UpdateCallRecord(callRecord.Id, default(bool?), null, UploadSource.CallRecord);
            }

            return true;
        }

        /// <summary>
        /// Get all the call records currently in the queue to be uploaded either as a call record or with a recording file
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ICallRecord> GetAllPendingCallRecords()
        {
            return _dbCallRecordService.GetAllPendingCallRecords();
        }

        #region Private Methods

        private CallRecordUploadResult UploadCallRecords(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return CallRecordUploadResult.Fail;
            }

            List<ICallRecord> callRecords = _dbCallRecordService.GetCallRecordsForUpload(false).ToList();

            // An empty queue is reported as Fail, which makes the loop wait 5 seconds before its
            // next upload attempt.
            if (!callRecords.Any())
            {
                return CallRecordUploadResult.Fail;
            }

            int consecutiveFailCount = 0;

            foreach (ICallRecord callRecord in callRecords)
            {
                if (token.IsCancellationRequested)
                {
                    return CallRecordUploadResult.Fail;
                }

                List<IActivityRecord> associatedRecords = _dbActivityRecordService.GetAllArForCallRecord(callRecord.UcId, callRecord.Ts, _userInfoCacheService.Value.UserName).ToList();

                // A call record with no activity records for this user only has its failed
                // attempts raised; it does not affect the consecutive count.
                if (!associatedRecords.Any())
                {
                    _dbCallRecordService.IncrementFailedAttempts(callRecord.Id);
                }
                else
                {
                    _complianceExpectedRecordingService.AddMetadata(associatedRecords);

                    CallRecordUploadResult uploadResult = _activityRecordUploadService
                        .UploadActivityRecords(_activityRecordUploadUrl, associatedRecords.First().ArType, associatedRecords.Select(a => a.Notes), callRecord.RecordingStorage)
                        .Result;

                    if (uploadResult != CallRecordUploadResult.Success)
                    {
                        _dbCallRecordService.IncrementFailedAttempts(callRecord.Id);

                        // Only Fail counts toward the limit, and five Fail results in a row stop
                        // the batch. FailTransient stops it at once, and any other failure is
                        // recorded on the call record and skipped.
                        if (uploadResult == CallRecordUploadResult.Fail)
                        {
                            consecutiveFailCount += 1;
                            if (consecutiveFailCount >= 5)
                            {
                                return CallRecordUploadResult.Fail;
                            }
                        }
                        else if (uploadResult == CallRecordUploadResult.FailTransient)
                        {
                            return CallRecordUploadResult.FailTransient;
                        }

                        continue;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(callRecord.RecordingFile))
                        {
                            string expectedRecordingFileName = Path.GetFileNameWithoutExtension(callRecord.RecordingFile);
                            _complianceExpectedRecordingService.RemoveRecordingExpectationByFilename(expectedRecordingFileName);
                        }

                        _dbCallRecordService.DeleteCallRecord(callRecord.Id);
                        _dbActivityRecordService.DeleteActivityRecordsForCallRecord(callRecord.UcId, callRecord.Ts);
                        // The indicator is told with the call record's file even when that file is
                        // empty.
                        _recordingIndicatorService.MetadataProcessingFinished(callRecord.RecordingFile);

                        // A success resets the streak, so Fail, Fail, Success lets the batch
                        // continue.
                        consecutiveFailCount = 0;
                    }
                }
            }

            // The batch reports Success unless a Fail came after the last successful upload. So a
            // batch in which every record lacked activity records also reports Success.
            return consecutiveFailCount == 0 ? CallRecordUploadResult.Success : CallRecordUploadResult.Fail;
        }

        private bool ParseActivityRecordsToCallRecords(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return false;
            }

            List<IActivityRecord> activityRecords = _dbActivityRecordService.GetAllUnMatchedActivityRecords().ToList();

            if (!activityRecords.Any())
            {
                return false;
            }

            foreach (IActivityRecord activityRecord in activityRecords)
            {
                if (token.IsCancellationRequested)
                {
                    return false;
                }

                CallRecordParseResult result = ParseActivityRecord(activityRecord);

                // Only a newly created call record that has a C9RefNum can leave an earlier call
                // on the same C9RefNum open.
                if (result == CallRecordParseResult.Create && !string.IsNullOrEmpty(activityRecord.C9RefNum))
                {
                    int incompleteCallRecordsForButton = _dbCallRecordService.GetIncompleteCallRecords(activityRecord.C9RefNum).Count();

                    if (incompleteCallRecordsForButton > 1)
                    {
                        // Every activity record of the C9RefNum is grouped by UcId and Ts, the
                        // latest one is kept for each call, and the calls are ordered by that
                        // time.
                        List<IActivityRecord> mostRecentRecords = _dbActivityRecordService.GetAllArForButton(activityRecord.C9RefNum)
                            .GroupBy(ar => new {UcId = ar.UcId, Ts = ar.Ts}).Select(g => g.OrderBy(i => i.TimeStamp).Last())
                            .OrderBy(ar => ar.TimeStamp).ToList();

                        // Every call except the most recent is set ready for upload, incomplete or
                        // not. For example, with calls A then B on the C9RefNum, A is closed and B
                        // stays open.
                        foreach (IActivityRecord ar in mostRecentRecords.Take(mostRecentRecords.Count - 1))
                        {
                            // The warning is logged only when the update succeeds and the call's
                            // latest activity record is not a stop.
                            if (_dbCallRecordService.UpdateCallRecord(ar.UcId, ar.Ts, true) && !ar.IsStopAr())
                            {
                                new LogEventBuilder(_logService).Message("Incomplete Call Record detected for button, set to Ready For Upload.").Property("C9RefNum", ar.C9RefNum)
                                    .Property("UcId", ar.UcId).Property("Ts", ar.Ts).Warn();
                            }

                            _recordingIndicatorService.SetReadyToUpload(ar.RecordingFile);
                        }
                    }
                }
            }

            // True means unmatched records existed and the pass was not cancelled, whatever each
            // parse returned.
            return true;
        }

        public Task OnLogOff()
        {
            new LogEventBuilder(_logService).Message("ActivityRecordManager: OnLogOff Started.").Info();

            // Cancelling ends the loop and starts its drain. The source is then disposed and
            // cleared, so IsJobRunning reports false and the next OnLogin starts a new loop.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;

            // This is null if OnLogin never ran; otherwise the task completes once the final drain
            // ends.
            return _activityRecordProcessorTask;
        }

        #endregion

    }
}
