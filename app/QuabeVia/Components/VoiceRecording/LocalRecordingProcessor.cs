/*
 * LocalRecordingProcessor runs a worker loop that peeks queue entries for local storage and
 * uploads each one to the local call analytics service. It pauses 60 seconds after any failed
 * upload and waits up to 5 seconds when the queue is empty. Upload checks readiness, ownership,
 * file bytes and the call record type derived from the path, then calls LocalUploadService. It
 * reports success, or each distinct failure reason once per recording, for reconciliation.
 * LocalUploadService treats Uploaded or None entries as already done, requires a configured URI,
 * loads activity records by file name, and hands the work to a strategy chosen by call record
 * type.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using QuabeVia.Components.ApiAnalytics;

namespace QuabeVia.Components.VoiceRecording
{
    /// <summary>
    /// Combines the recording initializer and conversion-event subscriber contracts, so one
    /// component can be registered for both.
    /// </summary>
    public interface ILocalRecordingProcessor : IRecordingInitializer, IRecordingFileConvertedEventSubscriber { }

    public class LocalRecordingProcessor : AbstractFileProcessor, ILocalRecordingProcessor
    {
        private readonly IUserInfoCacheService _userInfoCacheService;

        //provides in-memory access to call record data in sqlite recording queue
        private readonly IBlockingFileCollection _blockingFileCollection;

        //provides ensures db queue manager is started before proceeding
        private readonly IDatabaseQueueManager _databaseQueueManager;

        //provices ability to upload to local call analytics api
        private readonly ILocalUploadService _localUploadService;
        /// <summary>
        /// Used only for the fixed 60-second pause after a failed upload.
        /// </summary>
        private readonly ITaskFactory      _taskFactory;
        private readonly ICallRecordReconciliationService _callRecordReconciliationService;
        private const string NewFailureState = "newFailure";
        private const string RetryOfReportedFailureState = "retryOfReportedFailure";

        protected override bool EnableResetEvent => true;

        public LocalRecordingProcessor(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService, 
                                        ISystemIOService systemIoService,
                                        IUserInfoCacheService userInfoCacheService, 
                                        ILocalUploadService localUploadService, 
                                        IDatabaseQueueManager databaseQueueManager, 
                                        IBlockingFileCollection blockingFileCollection,
                                        IRecordingLocationService recordingLocationService,
                                        ITaskFactory taskFactory,
                                        ICallRecordReconciliationService callRecordReconciliationService) :
            base(logService, userPreferenceCacheService, systemIoService, new Regex(@".*\.(opus|mp4)$", RegexOptions.IgnoreCase),
                recordingLocationService)
        {
            _userInfoCacheService = userInfoCacheService;
            _blockingFileCollection = blockingFileCollection;
            _databaseQueueManager = databaseQueueManager;
            _localUploadService = localUploadService;
            _taskFactory = taskFactory;
            _callRecordReconciliationService = callRecordReconciliationService;
        }

        /// <summary>
        /// As in the cloud processor, a failure to count the queue is only logged, and base
        /// initialisation still runs.
        /// </summary>
        public override void Initialize(string recordingDirectory)
        {
            try
            {
                _logService.Info("Unprocessed sqlite recordings local count=" + _blockingFileCollection.Count(), Loggers.File, Loggers.Database);
            }
            catch (Exception e)
            {
                _logService.Error(e, "Cannot query table=RecordingFileQueue");
            }
            base.Initialize(recordingDirectory);
        }

        //Performs call record uploads
        protected override void OnThread()
        {
            var forever = true;

            while (forever)
            {
                try
                {
                    if(CancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }

                    // Only entries for local storage are requested. Passing the token means a
                    // cancellation during the read ends in the catch clauses below.
                    if (_blockingFileCollection.TryPeek(out var record, CancellationTokenSource.Token, DrameNix.Common.Models.RecordingStorage.Local))
                    {
                        if (record.FileExists())
                        {
                            // Upload returns false for database or user info not ready, null
                            // bytes, undefined type, rejection, or an exception. Each of these
                            // costs a fixed 60-second pause with no growth. True covers success
                            // and another user's file.
                            if (!Upload(record))
                            {
                                _taskFactory.Delay(TimeSpan.FromMilliseconds(60000), CancellationTokenSource.Token).WaitAndHandleException();
                            }
                        }
                        else
                        {
                            // A missing file gets its local status updated instead of an upload
                            // attempt.
                            _blockingFileCollection.UpdateLocalUploadStatus(record);
                            _logService.Error("File missing " + record.LogPath + ", failureReason=fileMissing");
                        }
                    }
                    else
                    {
                        // This waits up to 5 seconds, or returns early when WakeUpWorker sets the
                        // handle.
                        WaitHandler.WaitOne(TimeSpan.FromSeconds(5));
                    }
                }
                catch (TaskCanceledException tce)
                {
                    // This clause must precede the OperationCanceledException clause because
                    // TaskCanceledException derives from it. Only this processor's own
                    // cancellation stops the loop.
                    if (CancellationTokenSource != null && CancellationTokenSource.IsCancellationRequested)
                    {
                        _logService.Info("LocalRecordingProcessor has been cancelled by logout.");
                        forever = false;
                    }
                    _logService.Error(tce, "LocalRecordingProcessor received cancellation request from unknown source - ignoring: " + tce.Message);
                }
                catch (OperationCanceledException oce)
                {
                    _logService.Info(oce, "Recording queue consumption cancelled.");
                    forever = false;
                }
                catch (Exception e)
                {
                    _logService.Error(e, "Recording queue error. message=\"" + e.Message + "\"");
                }
            }
        }

        public void WakeUpWorker()
        {
            if (WaitHandler == null)
            {
                _logService.Warn("Local Recording Processor WakeUpWorker called in uninitialised/disposed state");
                return;
            }
            WaitHandler.Set();
        }

        /// <summary>
        /// The checks run in order: readiness, ownership, bytes, then call record type. Returning
        /// true tells OnThread not to pause; returning false triggers the 60-second delay.
        /// </summary>
        protected bool Upload(RecordingFileQueueItem recordingFile)
        {
            var fileName = SystemIo.PathGetFileName(recordingFile.Path);
            if (!_databaseQueueManager.IsStarted || _userInfoCacheService?.Value == null)
            {
                // The database check is tested first, so when both the database and the user info
                // are unavailable, the reported reason is databaseQueueNotStarted.
                ReconcileUploadFailure(recordingFile, fileName,
                    !_databaseQueueManager.IsStarted ? "databaseQueueNotStarted" : "userInfoUnavailable");
                return false;
            }
            var user = _userInfoCacheService.Value;
            
            // Files of other users can arrive in the shared recording folder too:
            // choosing not to upload another user's recording is not a reconciliation failure;
            // it is held back for a day with its queue entry kept
            if (fileName != null && !fileName.Contains("-" + user.UserName + "-"))
            {
                _blockingFileCollection.UpdateQueueTimeStamp(recordingFile.Id, 24 * 60 * 60);
                // Returning true avoids the 60-second pause, since the entry was already moved a
                // day out.
                return true;
            }
            if (recordingFile.FileBytes == null)
            {
                // The status is updated for a file with no bytes, yet false still costs a pause.
                // Unlike the other failures, this case is not reported for reconciliation.
                _blockingFileCollection.UpdateLocalUploadStatus(recordingFile); 
                _logService.Error("FileBytes NULL " + recordingFile.LogPath + ", failureReason=fileBytesNull");
                return false;
            }

            // The call record type is derived from the file path; Undefined is handled like
            // missing bytes, with a status update and no reconciliation report.
            CallRecordType crType = recordingFile.Path.ToCallRecordType();
            if (crType == CallRecordType.Undefined)
            {
                _blockingFileCollection.UpdateLocalUploadStatus(recordingFile);
                _logService.Error(
                    $"CrType not defined {recordingFile.LogPath}, DialToneProduct={UserPreferenceCacheService.General.DialToneProduct}, failureReason=callRecordTypeUndefined");
                return false;
            }
            _logService.Info($@"File size in bytes={recordingFile.FileBytes.Length} {recordingFile.LogPath}");
            
            bool success = false;
            try
            {
                // Local upload statuses of Uploaded or None return true here without any network
                // call, so they take the success path below.
                success = _localUploadService.Upload(recordingFile, crType, UserPreferenceCacheService.CallAnalytics.LocalRecordingUri);
                if (success)
                {
                    // Success is reported before the status update, so reconciliation sees the
                    // upload even if the status write then throws.
                    _callRecordReconciliationService.Reconcile(
                        Event.RecordingUploadLocal,
                        $"event={Event.RecordingUploadLocal}, trigger={nameof(LocalRecordingProcessor)}, args\"recordingFileName={fileName}\"",
                        fileName,
                        DrariRia.Dto.RecordingStorage.CloudAndLocal,
                        playbackDuration: 0,
                        transmittedSpeechDuration: 0,
                        receivedSpeechDuration: 0);
                    _blockingFileCollection.UpdateLocalUploadStatus(recordingFile);  
                }
                else
                {
                    ReconcileUploadFailure(recordingFile, fileName, "uploadRejected");
                }
            }
            catch (Exception e)
            {
                // Any exception from the service, the reconciliation or the status update becomes
                // an uploadException report, and success keeps whatever value it had when the
                // exception was thrown.
                ReconcileUploadFailure(recordingFile, fileName, "uploadException",
                    $" exceptionType={e.GetType().Name} exceptionMessage={e.Message}");
                _logService.Error(e, $"Upload failed {recordingFile.LogPath} uploadstatus={recordingFile.UploadStatus}, failureReason=uploadException");
            }

            return success;
        }

        /// <summary>
        /// Unlike the cloud version, there is no null guard here: every caller passes the item that
        /// was just peeked. A reason is reported once, then only logged.
        /// </summary>
        private void ReconcileUploadFailure(DrameNix.Common.Models.RecordingFileQueueItem recordingFile, string fileName, string failureReason,
            string additionalLogContext = "")
        {
            const DrariRia.Dto.RecordingStorage uploadFailureReadAmount = DrariRia.Dto.RecordingStorage.CloudAndLocal;
            var failureLogContext =
                $"event={Event.RecordingUploadFailedLocal}, trigger={nameof(LocalRecordingProcessor)}, " +
                $"args\"recordingFileName={fileName}\", failureReason={failureReason}, " +
                $"uploadStatus={recordingFile.UploadStatus}{additionalLogContext}";
            if (recordingFile.IsLocalUploadFailureReportedFor(failureReason))
            {
                //The same failure reason is reported only once, retries of it are only logged.
                _logService.Info($"Reconciliation event suppressed, {failureLogContext}, reconciliationState={RetryOfReportedFailureState}", Loggers.File, Loggers.Database);
                return;
            }

            _callRecordReconciliationService.Reconcile(
                Event.RecordingUploadFailedLocal,
                $"{failureLogContext}, reconciliationState={NewFailureState}",
                fileName,
                uploadFailureReadAmount,
                playbackDuration: 0,
                transmittedSpeechDuration: 0,
                receivedSpeechDuration: 0);
            // This marks the reason both on the in-memory item and in storage, so the next retry
            // of the same reason is suppressed.
            recordingFile.LocalUploadFailureReportedReason = failureReason;
            _blockingFileCollection.SetLocalUploadFailureReported(recordingFile.Id, failureReason);
        }
    }

    // Provides access to local call analytics api
    public class LocalUploadService : ILocalUploadService
    {
        private readonly ILogService                    _logService;
        private readonly ICallRecordServiceStrategy     _callRecordServiceStrategy;
        private readonly IDbActivityRecordService       _dbActivityRecordService;
        private readonly ISystemIOService               _ioService;

        public LocalUploadService(ILogService logService,
                                  ICallRecordServiceStrategy callRecordServiceStrategy,
                                  IDbActivityRecordService dbActivityRecordService,
                                  ISystemIOService ioService)
        {
            _logService = logService;
            _callRecordServiceStrategy = callRecordServiceStrategy;
            _dbActivityRecordService = dbActivityRecordService;
            _ioService = ioService;
        }

        /// <summary>
        /// Uploaded or None statuses count as success without any work. Otherwise every failure,
        /// including exceptions, becomes false, and exceptions are only logged.
        /// </summary>
        public bool Upload(RecordingFileQueueItem recordingFile, CallRecordType crType, string uri)
        {
            if (recordingFile.UploadStatus == DrameNix.Common.Models.RecordingStorage.Uploaded || recordingFile.UploadStatus == DrameNix.Common.Models.RecordingStorage.None)
            {
                return true;
            }

            try
            {
                // An empty URI means local recording is not configured; the upload fails without
                // looking up any records.
                if (string.IsNullOrEmpty(uri))
                {
                    _logService.Error("ProcessCallRecord Failed. Call Analytics not setup correctly for user. If local call recording is enabled, localRecordingUri must be specified in userprefs. " +  recordingFile.LogPath);
                    return false;
                }
                // Activity records are looked up by the name without extension; for example,
                // ".../rec-u1-7.opus" is looked up as "rec-u1-7".
                var fileName = _ioService.PathGetFileNameWithoutExtension(recordingFile.Path);
                var uars = _dbActivityRecordService.GetUarsByFile(fileName).ToList();
                // The strategy is chosen from the call record type and the loaded records. Its
                // boolean is the result, and the response it produces is not used.
                return _callRecordServiceStrategy.GetStrategy(crType, uars).Process(recordingFile, uars, out CallRecordBase response);
            }
            catch (Exception e)
            {
                _logService.Error($"Problem processing call record for {recordingFile.LogPath} crType={crType} Message={e.Message}");
                return false;
            }
        }

    }
}
