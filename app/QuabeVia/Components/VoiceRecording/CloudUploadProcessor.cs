/*
 * Two cooperating loops move call recordings (.opus or .mp4) from a local queue to the cloud call
 * record store. OnThread takes entries from the blocking file collection and calls Upload. Upload
 * checks that the database queue and user info are ready and that the file belongs to the current
 * user, then passes it to the call record manager. On success, the entry's cloud status is
 * updated, a transcription request is prepared, and the success is reported for reconciliation. On
 * failure, the result type chooses the backoff: the worker thread pauses, the entry's queue
 * timestamp is pushed out, or both. Each failure reason is reported once per recording through
 * ReconciliationUploadFailure, with its reported state kept on the queue item or, when there is no
 * item, in one in-memory field.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Extensions;
using QuabeVia.Components.Transcription;

namespace QuabeVia.Components.VoiceRecording
{
    //store this recording to our call record database
    public class CloudUploadProcessor : AbstractFileProcessor, ICloudUploadProcessor, IRecordingFileConvertedEventSubscriber
    {
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ITranscriptionService _transcriptionService;
        private readonly IBlockingFileCollection _blockingFileCollection;
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly ITaskFactory _taskFactory;
        private readonly ICallRecordManager _callRecordManager;
        private readonly ICallRecordingUploadService _cloudUploadService;
        private readonly ICallRecordReconciliationService _callRecordReconciliationService;
        private const string NewFailureState = "newFailure";
        private const string RetryOfReportedFailureState = "retryOfReportedFailure";
        /// <summary>
        /// 24 * 60 * 60 = 86400, passed as seconds to UpdateQueueTimeStamp, so a held-back
        /// recording is pushed one day out.
        /// </summary>
        private const int NotForCurrentUserRetryDelaySeconds = 24 * 60 * 60;
        /// <summary>
        /// Holds only the last reason reported while no queue item existed, shared by the whole
        /// processor. A different reason replaces it, so two reasons that alternate are each
        /// reported again.
        /// </summary>
        private string _unreadableRecordingFailureReportedReason;

        protected override bool EnableResetEvent => true;

        /// <summary>
        /// The base class receives a case-insensitive pattern that matches names ending in .opus or
        /// .mp4. For example, "a.OPUS" matches but "a.opus.tmp" does not.
        /// </summary>
        public CloudUploadProcessor(ILogService logService, 
                                    IUserPreferenceCacheService userPreferenceCacheService, 
                                    ISystemIOService systemIoService,
                                    IUserInfoCacheService userInfoCacheService,
                                    IDatabaseQueueManager databaseQueueManager,
                                    IBlockingFileCollection blockingFileCollection,
                                    ITranscriptionService transcriptionService,
                                    IRecordingLocationService recordingLocationService,
                                    ITaskFactory taskFactory,
                                    ICallRecordManager callRecordManager,
                                    ICallRecordingUploadService cloudUploadService,
                                    ICallRecordReconciliationService callRecordReconciliationService) : 
                    base(logService, userPreferenceCacheService, systemIoService, new Regex(@".*\.(opus|mp4)$", RegexOptions.IgnoreCase),
                        recordingLocationService)
        {
            _userInfoCacheService = userInfoCacheService;
            _blockingFileCollection = blockingFileCollection;
            _transcriptionService = transcriptionService;
            _databaseQueueManager = databaseQueueManager;
            _taskFactory = taskFactory;
            _callRecordManager = callRecordManager;
            _cloudUploadService = cloudUploadService;
            _callRecordReconciliationService = callRecordReconciliationService;
        }

        /// <summary>
        /// A failure to count the queue is logged and swallowed, and base initialisation still
        /// runs.
        /// </summary>
        public override void Initialize(string recordingDirectory)
        {
            try
            {
                _logService.Info("Unprocessed sqlite recordings cloud count=" + _blockingFileCollection.Count(), Loggers.File, Loggers.Database);
            }
            catch (Exception e)
            {
                _logService.Error(e, "Cannot query table=RecordingFileQueue");
            }
            // Runs after the count attempt whether or not the count threw.
            base.Initialize(recordingDirectory);
        }

        protected override void OnThread()
        {
            // attempt counts consecutive transient failures for the whole thread, not for one
            // file. It drives the thread-wide pause below.
            var forever = true;
            var attempt = 0;
            while (forever)
            {
                // These are declared inside the loop so the catch-all handler never reports the
                // previous iteration's file. If an exception occurs before a recording is taken,
                // recordingFile stays null and the name keeps this initial value.
                string recordingFileName = "failedToInitialiseFilename";
                DrameNix.Common.Models.RecordingFileQueueItem recordingFile = null;
                try
                {
                    if(CancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }

                    // The cancellation token is handed to the queue read; a cancellation exception
                    // raised from it is handled by the catch clauses below, which end the loop.
                    if (_blockingFileCollection.TryGetNextRecording(out var recording, CancellationTokenSource.Token))
                    {
                        recordingFile = recording;
                        recordingFileName = SystemIo.PathGetFileName(recording.Path);
                        // A queue entry whose file no longer exists has its cloud upload status
                        // updated, so it is not handed out again.
                        if (recording.FileExists())
                        {
                            var uploadResult = Upload(recording);
                            if (uploadResult == CallRecordUploadResult.Success)
                            {
                                // A success clears the transient streak, so the next transient
                                // failure waits 1 minute again, not the next step up.
                                attempt = 0;
                                _callRecordReconciliationService.Reconcile(
                                    Event.RecordingUploadCloud,
                                    $"event={Event.RecordingUploadCloud}, trigger={nameof(CloudUploadProcessor)}, args\"recordingFileName={recordingFileName}\"",
                                    recordingFileName,
                                    DrariRia.Dto.RecordingStorage.CloudAndLocal,
                                    playbackDuration: 0,
                                    transmittedSpeechDuration: 0,
                                    receivedSpeechDuration: 0);
                                continue;               // carry on without any retry backoff - clean results for cloud upload
                            }
                            // The delay stays zero for every result except FailTransient, so only
                            // transient failures pause the whole thread.
                            var delayMs = (double)0;
                            if (uploadResult == CallRecordUploadResult.FailTransient)
                            {
                                // attempt is capped at 5, so the delay grows as 2^(attempt-1)
                                // minutes. Attempt 1 gives 60000 ms; attempt 5 and beyond stay at
                                // 16 minutes.
                                attempt = Math.Min(attempt + 1, 5);
                                delayMs = Math.Pow(2, attempt - 1) * 60000; // 1m,2m,4m,8m,16m after temporary failures

                                // The entry gets zero extra seconds, so for transient failures the
                                // backoff comes from the thread's own wait below and not from the
                                // entry's timestamp.
                                _blockingFileCollection.UpdateQueueTimeStamp(recording.Id, 0);
                                ReconcileUploadFailure(recording, recordingFileName, uploadResult.ToFailureReason(),
                                    $" uploadResult={uploadResult} attempt={attempt}");
                            }
                            else if (uploadResult == CallRecordUploadResult.FailRecordingNotForCurrentUser)
                            {
                                // Recording of someone else on a shared machine: hold it back for a day
                                // but keep its queue entry.
                                HoldBackRecordingOfAnotherUser(recording, recordingFileName, uploadResult);
                            }
                            else if (uploadResult.IsPermanentFailure())
                            {
                                // A permanent failure without a recording-specific cause pushes
                                // the entry out by only 5 seconds and leaves its failure count
                                // alone.
                                var retryThresholdSeconds = 5;
                                if (uploadResult.IsRecordingSpecificFailure())
                                {
                                    // Only failures with a recording-specific cause escalate the
                                    // per-file cloud retry backoff.
                                    recording.CloudUploadFailureCount =
                                        Math.Min(recording.CloudUploadFailureCount + 1, 5);
                                    // The count is stored both on the in-memory item and in the
                                    // collection, so the escalation survives the item being
                                    // reloaded.
                                    _blockingFileCollection.SetCloudUploadFailureCount(recording.Id,
                                        recording.CloudUploadFailureCount);
                                    // This converts the capped count into seconds: 2^(count-1) *
                                    // 60. Count 1 gives 60 s, count 3 gives 240 s, and count 5 or
                                    // more gives 960 s.
                                    retryThresholdSeconds =
                                        (int)(Math.Pow(2, recording.CloudUploadFailureCount - 1) *
                                              60000 / 1000);
                                }

                                _blockingFileCollection.UpdateQueueTimeStamp(recording.Id, retryThresholdSeconds);
                                ReconcileUploadFailure(recording, recordingFileName, uploadResult.ToFailureReason(),
                                    $" uploadResult={uploadResult} failureCount={recording.CloudUploadFailureCount} retryDelaySeconds={retryThresholdSeconds}");
                            }
                            // This runs for every non-success result, including ones that match
                            // none of the branches above. Those results get no timestamp change
                            // and a zero-length wait.
                            _taskFactory.Delay(TimeSpan.FromMilliseconds(delayMs), CancellationTokenSource.Token).WaitAndHandleException();
                        }
                        else
                        {
                            _blockingFileCollection.UpdateCloudUploadStatus(recording);
                            _logService.Error("File missing " + recording.LogPath + ", failureReason=fileMissing");
                        }
                    }
                    else  //the queue is empty
                    {
                        attempt = 0;
                        // This waits up to 5 seconds, or returns early when WakeUpWorker sets the
                        // handle.
                        WaitHandler.WaitOne(TimeSpan.FromSeconds(5));
                    }
                }
                catch (TaskCanceledException tce)
                {
                    // TaskCanceledException derives from OperationCanceledException, so this
                    // clause must come before the more general one to be reached. Only a
                    // cancellation from this processor's own token stops the loop.
                    if (CancellationTokenSource != null && CancellationTokenSource.IsCancellationRequested)
                    {
                        _logService.Info("Recording queue consumption cancelled by logout");
                        forever = false;
                    }
                    _logService.Error(tce, "Recording queue consumption received cancellation request from unknown source - ignoring: " + tce.Message);
                }
                catch (OperationCanceledException oce)
                {
                    _logService.Info(oce, "Recording queue consumption cancelled.");
                    forever = false;
                }
                catch (Exception e)
                {
                    _logService.Error(e, "Recording queue error. message=\"" + e.Message + "\", failureReason=queueProcessingException");
                    // recordingFile may be null here, in which case the in-memory guard decides
                    // whether this reason was already reported.
                    ReconcileUploadFailure(recordingFile, recordingFileName, "queueProcessingException",
                        $" exceptionType={e.GetType().Name} exceptionMessage={e.Message}");
                }
            }
            // This runs once the loop ends, whether through break or a cancellation handler.
            // OnDispose makes the same call.
            _cloudUploadService.OnServiceStopped();
        }

        /// <summary>
        /// Reconcile runs before the reported mark is set, so if Reconcile throws, the reason is
        /// not marked and will be reported on the next failure.
        /// </summary>
        private void ReconcileUploadFailure(DrameNix.Common.Models.RecordingFileQueueItem recordingFile, string fileName, string failureReason,
            string additionalLogContext = "")
        {
            const DrariRia.Dto.RecordingStorage uploadFailureReadAmount = DrariRia.Dto.RecordingStorage.CloudAndLocal;
            var failureLogContext =
                $"event={Event.RecordingUploadFailedCloud}, trigger={nameof(CloudUploadProcessor)}, " +
                $"args\"recordingFileName={fileName}\", failureReason={failureReason}, " +
                $"uploadStatus={recordingFile?.UploadStatus}{additionalLogContext}";
            // Repeats of an already reported reason are only written to the file log.
            if (IsUploadFailureAlreadyReported(recordingFile, failureReason))
            {
                _logService.Info($"Reconciliation event suppressed, {failureLogContext}, reconciliationState={RetryOfReportedFailureState}", Loggers.File);
                return;
            }

            _callRecordReconciliationService.Reconcile(
                Event.RecordingUploadFailedCloud,
                $"{failureLogContext}, reconciliationState={NewFailureState}",
                fileName,
                uploadFailureReadAmount,
                playbackDuration: 0,
                transmittedSpeechDuration: 0,
                receivedSpeechDuration: 0);
            MarkUploadFailureReported(recordingFile, failureReason);
        }

        // Postpones a recording that this user is not allowed to upload. Stamping the
        // timestamp into the future keeps the queue entry while taking it out of the
        // consumer's retry rotation.
        private void HoldBackRecordingOfAnotherUser(DrameNix.Common.Models.RecordingFileQueueItem recordingFile, string fileName,
            CallRecordUploadResult result)
        {
            _blockingFileCollection.UpdateQueueTimeStamp(recordingFile.Id, NotForCurrentUserRetryDelaySeconds);
            _logService.Info(
                "Recording belongs to another user of this machine, held back from upload retries with its queue entry kept. " +
                $"trigger={nameof(CloudUploadProcessor)}, args\"recordingFileName={fileName}\", " +
                $"failureReason={result.ToFailureReason()}, " +
                $"uploadResult={result}, uploadStatus={recordingFile.UploadStatus}, " +
                $"retryDelaySeconds={NotForCurrentUserRetryDelaySeconds}", Loggers.File);
            //`ReconcileUploadFailure` is deliberately not called for a DifferentUser result
        }

        private bool IsUploadFailureAlreadyReported(DrameNix.Common.Models.RecordingFileQueueItem recordingFile, string failureReason)
        {
            if (recordingFile == null)
            {
                //`recordingFile` is null when the queue entry cannot be initialised from the file path.
                //In this case there is no queue entry to store the reported state in, so an in-memory
                //guard is required to prevent an infinite loop from reconciling the same failure repeatedly.
                return !string.IsNullOrEmpty(_unreadableRecordingFailureReportedReason) &&
                       _unreadableRecordingFailureReportedReason == failureReason;
            }

            // The item decides whether this exact reason was already reported for it.
            return recordingFile.IsCloudUploadFailureReportedFor(failureReason);
        }

        private void MarkUploadFailureReported(DrameNix.Common.Models.RecordingFileQueueItem recordingFile, string failureReason)
        {
            //`recordingFile` is null when the queue entry cannot be initialised from the file path.
            //In this case there is no queue entry to store the reported state in, so the in-memory guard must be set here.
            if (recordingFile == null)
            {
                _unreadableRecordingFailureReportedReason = failureReason;
                return;
            }

            // This sets the in-memory item as well as persisting the flag, so checks on this same
            // object see the reason without reloading.
            recordingFile.CloudUploadFailureReportedReason = failureReason;
            _blockingFileCollection.SetCloudUploadFailureReported(recordingFile.Id, failureReason);
        }

        /// <summary>
        /// Setting the handle ends the empty-queue wait in OnThread early, so new work is picked up
        /// without waiting out the 5 seconds.
        /// </summary>
        public void WakeUpWorker()
        {
            if (WaitHandler == null)
            {
                _logService.Warn("Cloud Recording Processor WakeUpWorker called in uninitialised/disposed state");
                return;
            }
            WaitHandler?.Set();
        }

        /// <summary>
        /// The checks run in order and the first one that fails decides the result: database queue
        /// started, user info present, file owned by the current user, and file bytes loaded. Only
        /// then is the call record manager called.
        /// </summary>
        private CallRecordUploadResult Upload(DrameNix.Common.Models.RecordingFileQueueItem recordingFile)
        {
            if (!_databaseQueueManager.IsStarted)
            {
                return CallRecordUploadResult.FailDatabaseQueueNotStarted;
            }
            if (_userInfoCacheService?.Value == null)
            {
                return CallRecordUploadResult.FailUserInfoUnavailable;
            }

            var fileName = SystemIo.PathGetFileName(recordingFile.Path);
            // Ownership is judged by "-" + UserName + "-" appearing in the file name. For user
            // "u1", "rec-u1-7.opus" passes but "rec-u12-7.opus" does not. A null name skips the
            // check.
            if (fileName != null && !fileName.Contains("-" + _userInfoCacheService.Value.UserName + "-"))
            {
                return CallRecordUploadResult.FailRecordingNotForCurrentUser;
            }
            if (recordingFile.FileBytes == null)
            {
                _logService.Error("FileBytes NULL " + recordingFile.LogPath + ", failureReason=fileBytesNull");
                return CallRecordUploadResult.FailFileBytesNull;
            }

            _logService.Info($@"File size in bytes={recordingFile.FileBytes.Length} {recordingFile.LogPath}");

            var result = _callRecordManager.ProcessRecording(recordingFile);
            if (result == CallRecordUploadResult.Success)
            {
                // Post-processing runs only on Success; every other result from the manager is
                // returned unchanged to OnThread.
                PostProcessCloudUpload(recordingFile);
            }
            return result;
        }

        private void PostProcessCloudUpload(DrameNix.Common.Models.RecordingFileQueueItem recordingFile)
        {
            // Updating the status first means that if the transcription request throws, the
            // catch-all handler in OnThread logs it after the upload has already been recorded.
            // FileBytes is non-null here because Upload checked it.
            _blockingFileCollection.UpdateCloudUploadStatus(recordingFile);
            _transcriptionService.PrepareTranscriptionRequest(recordingFile.Path, recordingFile.FileBytes.Length);
        }

        protected override void OnDispose()
        {
            // This notifies the upload service on dispose, in addition to the call made when
            // OnThread's loop ends.
            _cloudUploadService.OnServiceStopped();
        }
    }
}
