/*
 * Turns .c9w recordings found in the recording directory into Opus-encoded queue items for upload.
 * Initialize logs the pending count, warns about leftover .wav files, chooses how long files must
 * settle based on VDI mode, and seeds the recording indicator with the files and pending call
 * records before starting the base thread. That thread rescans the directory every
 * DirectoryPollingWaitTime and skips files that are not ready, are locked or are already queued.
 * It converts the remaining files through the codec service, reports each outcome to the
 * reconciliation service and enqueues the successes into the blocking collection. After a failed
 * conversion, the file's activity records are handed to a separate upload when possible, and
 * processing pauses for ErrorWaitTime before the next file.
 */
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.RecordingIndicator;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Extensions;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Models;
using DrariRia.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace QuabeVia.Components.VoiceRecording
{
    public class C9WavFileProcessor : RecordingFileProcessor, IC9WaveFileProcessor
    {
        private readonly ITaskFactory _taskFactory;
        private readonly ICodecService _codecService;
        private readonly IBlockingFileCollection _blockingFileCollection;
      
        private readonly IVdiModeService _vdiModeService;

        /// <summary>
        /// Settle time in seconds passed to the IsReady check on each file; in-office VDI uses the
        /// longer value.
        /// </summary>
        protected const int ProcessWaitTimeOutSecsDefault = 5;
        protected const int ProcessWaitTimeOutSecsInOfficeVdi = 15;
        protected int ProcessWaitTimeInOutSecs;
        private readonly ICallRecordManager _callRecordManager;
        private readonly IRecordingIndicatorService _recordingIndicatorService;
        private readonly ICallRecordReconciliationService _callRecordReconciliationService;
        /// <summary>
        /// Raised after each successful enqueue, with null event args.
        /// </summary>
        public event EventHandler OnWavFileProcessed;

        /// <summary>
        /// Passes a case-insensitive .c9w pattern to the base class as FileNameRegex, which every
        /// directory scan here uses.
        /// </summary>
        public C9WavFileProcessor(
            ILogService logService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ISystemIOService systemIoService,
            IRecordingLocationService recordingLocationService,
            IVdiModeService vdiModeService,
            ITaskFactory taskFactory,
            IDatabaseQueueManager databaseQueueManager,
            IRecordingQueueDatabaseManager recordingQueueDatabaseManager,
            ICodecService codecService,
            IBlockingFileCollection blockingFileCollection,
            ICallRecordManager callRecordManager,
            IRecordingIndicatorService recordingIndicatorService,
            ICallRecordReconciliationService callRecordReconciliationService)
            : base(logService, userPreferenceCacheService, systemIoService, new Regex(@".*\.c9w", RegexOptions.IgnoreCase), recordingLocationService, vdiModeService, databaseQueueManager, recordingQueueDatabaseManager)
        {
            _taskFactory = taskFactory;
            _codecService = codecService;
            _blockingFileCollection = blockingFileCollection;
            _callRecordManager = callRecordManager;
            _recordingIndicatorService = recordingIndicatorService;
            _callRecordReconciliationService = callRecordReconciliationService;
            _vdiModeService = vdiModeService;
        }

        public override void Initialize(string recordingPath)
        {
            List<string> filesInRecordingFolder = SystemIo.DirectoryEnumerateFiles(recordingPath).Where(p => FileNameRegex.IsMatch(p)).ToList();
            _logService.Info($"Pending c9w queue count={filesInRecordingFolder.Count}");

            Regex wavFileRegex = new Regex(@".*\.wav$", RegexOptions.IgnoreCase);
            // Counted only to produce the warning; .wav files are never picked up by the
            // processing scan.
            int wavFileCount = SystemIo.DirectoryEnumerateFiles(recordingPath).Count(p => wavFileRegex.IsMatch(p));

            if(wavFileCount > 0)
                _logService.Warn($"{wavFileCount} .wav files present in recording directory. Current version of trader does not support upload of .wav files. Downgrade required.");

            // Must be set before base.Initialize starts the thread that reads it.
            ProcessWaitTimeInOutSecs = _vdiModeService.VdiMode == VdiMode.VdiInOffice ? ProcessWaitTimeOutSecsInOfficeVdi : ProcessWaitTimeOutSecsDefault;

            List<ICallRecord> callRecords = _callRecordManager.GetAllPendingCallRecords().ToList();

            // Seeds the indicator from the files and pending records present at logon; the thread
            // then refreshes the file list on every scan.
            _recordingIndicatorService.InitialiseListOnLogon(filesInRecordingFolder, callRecords);

            // Called last because it starts the processing thread.
            base.Initialize(recordingPath);
        }

        public IEnumerable<string> GetCurrentRecordingFolderContents()
        {
            // Returns an empty sequence until Initialize has set a directory.
            if (String.IsNullOrWhiteSpace(RecordingDirectory))
                return Enumerable.Empty<string>();

            return SystemIo.DirectoryEnumerateFiles(RecordingDirectory).Where(p => FileNameRegex.IsMatch(p));
        }

        protected override void OnThread()
        {
            bool running = true;

            while (running)
            {
                // Placeholder that is reported to reconciliation if an exception occurs before any
                // file is picked in this scan; after that it holds the most recently picked name.
                var fileName = "failedToInitialiseFilename";

                try
                {
                    if (CancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }

                    // The directory is rescanned on every pass, so skipped files are retried after
                    // the polling delay.
                    List<string> files = SystemIo.DirectoryEnumerateFiles(RecordingDirectory).Where(p => FileNameRegex.IsMatch(p)).ToList();
                    _recordingIndicatorService.SetRecordFileList(files);

                    foreach (String file in files)
                    {
                        // Skips files that have not settled within ProcessWaitTimeInOutSecs, are
                        // still open, or whose name without extension is already in the blocking
                        // collection.
                        if ((!file.IsReady(ProcessWaitTimeInOutSecs) || this.IsFileLocked(file)) || _blockingFileCollection.IsExists(SystemIo.PathGetFileNameWithoutExtension(file)))
                        {
                            continue;
                        }

                        fileName = SystemIo.PathGetFileName(file);

                        // The AGC preference is passed to the codec; a null result or null Bytes
                        // is treated as a failed conversion.
                        C9ConvertResult result = _codecService.ConvertC9WavToOpus(file, UserPreferenceCacheService.General.VoiceRecordingAgc, string.Empty);

                        if (result?.Bytes != null)
                        {
                            var recordingFileQueueItem = new RecordingFileQueueItem
                            {
                                FileBytes = result.Bytes,
                                Path = file,
                                UploadStatus = UploadStrategy,
                                ReceivedSpeechDuration = result.ReceivedSpeechDuration,
                                TransmittedSpeechDuration = result.TransmittedSpeechDuration,
                                MediaDurationMilliseconds = GetTotalDurationInMilliseconds(file)
                            };
                            FileInfo i = new FileInfo(file);
                            // The queue item's storage is mapped from the common model enum to the
                            // DTO enum, and any other value is reported as Unknown.
                            _callRecordReconciliationService.Reconcile(Event.RecordingReady, $"event={Event.RecordingReady}, trigger={nameof(C9WavFileProcessor)}, args=\"recordingFileName={i.Name}, playbackDuration={recordingFileQueueItem.MediaDurationMilliseconds}, transmittedSpeechDuration={recordingFileQueueItem.TransmittedSpeechDuration}, receivedSpeechDuration={recordingFileQueueItem.ReceivedSpeechDuration}\"",
                                i.Name, recordingFileQueueItem.RecordingStorage switch
                                {
                                    DrameNix.Common.Models.RecordingStorage.Local => DrariRia.Dto.RecordingStorage.Local,
                                    DrameNix.Common.Models.RecordingStorage.CloudAndLocal => DrariRia.Dto.RecordingStorage.CloudAndLocal,
                                    _ => DrariRia.Dto.RecordingStorage.Unknown
                                }, recordingFileQueueItem.MediaDurationMilliseconds, recordingFileQueueItem.TransmittedSpeechDuration, recordingFileQueueItem.ReceivedSpeechDuration);
                            // Reconciliation is reported before the item is enqueued and the event
                            // is raised.
                            _blockingFileCollection.Enqueue(recordingFileQueueItem);
                            OnWavFileProcessed?.Invoke(this, null);
                        }
                        else
                        {
                            new LogEventBuilder(_logService).Message("Convert failed. For File").Property("Recording", file.ToFileName()).Error();

                            // When this returns true, the file's activity records are set to
                            // upload with the call record rather than with this file.
                            if (_callRecordManager.SetCallRecordsUploadSourceToCallRecord(file.ToFileName()))
                            {
                                new LogEventBuilder(_logService).Message("Activity Records for Recording File will be uploaded separate to this file.")
                                    .Property("Recording", file.ToFileName()).Info();
                            }

                            _callRecordReconciliationService.Reconcile(Event.RecordingFailedToReady, $"event={Event.RecordingFailedToReady}, trigger={nameof(C9WavFileProcessor)}, args=\"recordingFileName={fileName}\"",
                                fileName, DrariRia.Dto.RecordingStorage.Unknown, 0, 0, 0);

                            // Holds up the rest of the scan for 60 seconds after a failed
                            // conversion; the delay is given the processor's cancellation token.
                            _taskFactory.Delay(TimeSpan.FromMilliseconds(ErrorWaitTime), CancellationTokenSource.Token).WaitAndHandleException();
                        }
                    }

                    // Five-second pause between directory scans, also given the cancellation
                    // token.
                    _taskFactory.Delay(TimeSpan.FromMilliseconds(DirectoryPollingWaitTime), CancellationTokenSource.Token).WaitAndHandleException();
                }
                catch (OperationCanceledException ex)
                {
                    _logService.Info(ex, "C9Wav queue consumption cancelled.");
                    // Besides the check at the top of the loop, cancellation is the only way the
                    // loop ends.
                    running = false;
                }
                catch (Exception x)
                {
                    // Any other error is logged and reported against fileName, and the loop then
                    // starts a new scan without waiting.
                    _logService.Error(x, $"C9Wav queue error. message=\"{x.Message}\"");
                    _callRecordReconciliationService.Reconcile(Event.RecordingFailedToReady, $"event={Event.RecordingFailedToReady}, trigger={nameof(C9WavFileProcessor)}, args=\"recordingFileName={fileName}\"",
                        fileName, DrariRia.Dto.RecordingStorage.Unknown, 0, 0, 0);
                }
            }
        }

        private int GetTotalDurationInMilliseconds(string c9WavFile)
        {
            int totalMilliseconds = 0;
            try
            {

                FileInfo fileInfo = new FileInfo(c9WavFile);
                // Data is stored in 16-bit integers
                // We will get the number of total seconds by dividing the length of the file by 2 divided by the sample rate cause 2 bytes are one sample
                // and then multiply by 1000 to get the total milliseconds
                // we remove the 48 bytes for the wav header
                int sampleRate = UserPreferenceCacheService.General.VoiceRecordingAgc ? 48000 : 16000;
                // Sample rate and channel count come from the current preferences at processing
                // time, not from the file. Example: AGC on and stereo give 2 × 48000 × 2 = 192000
                // bytes per second, so a 192048-byte file is 1000 ms; AGC off and mono give 32000
                // bytes per second.
                int channels = UserPreferenceCacheService.General.VoiceRecordingStereo ? 2 : 1;
                if (fileInfo.Length <= 48)
                {
                    // Files no longer than the header get a fixed duration of 3000 ms.
                    totalMilliseconds = 3000;
                }
                else
                {
                    // Convert.ToInt32 rounds to the nearest integer, with ties going to the even
                    // value.
                    totalMilliseconds = Convert.ToInt32(Convert.ToDouble(fileInfo.Length - 48) / (2 * sampleRate * channels) * 1000);
                }
            }
            catch(Exception e)
            {
                // After logging the error, the method returns 0 because no duration was assigned.
                _logService.Error(e, $"Failed to calculate total duration for file {c9WavFile}");
            }

            return totalMilliseconds;
        }
    }
}
