/*
 * Every 5 seconds, a worker loop fetches uploaded queue entries and deletes each recording
 * together with its .wav, .c9w and .lin siblings. When the .wav, .c9w and recording file are all
 * gone, the entry is set to None and the recording indicator is told the file was deleted.
 * Otherwise the entry is revisited after 120 seconds. Failures in a single entry are logged
 * without stopping the batch. RecordingExtensions supplies the file-name, readiness and clean-up
 * eligibility helpers.
 */
using System;
using System.Text.RegularExpressions;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.RecordingIndicator;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;

namespace QuabeVia.Components.VoiceRecording
{
    public class RecordingCleanupProcessor : AbstractFileProcessor, IRecordingCleanupProcessor
    {
        private readonly IBlockingFileCollection _blockingFileCollection;
        private readonly IRecordingIndicatorService _recordingIndicatorService;

        private readonly ITaskFactory _taskFactory;

        public RecordingCleanupProcessor(ILogService logService,
                                        IUserPreferenceCacheService userPreferenceCacheService,
                                        ISystemIOService systemIoService,
                                        IDatabaseQueueManager databaseQueueManager,
                                        IBlockingFileCollection blockingFileCollection,
                                        IRecordingLocationService recordingLocationService,
                                        IRecordingIndicatorService recordingIndicatorService,
                                        ITaskFactory taskFactory) :
                    base(logService, userPreferenceCacheService, systemIoService, new Regex(@".*\.(opus|mp4)$", RegexOptions.IgnoreCase), recordingLocationService)      
        {
            _blockingFileCollection = blockingFileCollection;
            _recordingIndicatorService = recordingIndicatorService;
            _taskFactory = taskFactory;
        }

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
                    // Each entry is handled on its own, because PerformCleanUp catches its own
                    // errors, so one bad file does not stop the rest of the batch.
                    foreach (var file in _blockingFileCollection.GetUploadedEntries(CancellationTokenSource.Token))
                    {
                        PerformCleanUp(file);
                        _logService.Info("Performed cleanup for " + file.LogPath, Loggers.Console);
                    }
                    // This pauses 5 seconds between batches; a cancellation during the pause ends
                    // the loop through the OperationCanceledException clause.
                    _taskFactory.Delay(TimeSpan.FromMilliseconds(5000), CancellationTokenSource.Token).WaitAndHandleException();
                }
                catch (OperationCanceledException oce)
                {
                    _logService.Info(oce, "Recording cleanup queue for consumption cancelled.", Loggers.Console);
                    forever = false;
                }
                catch (Exception e)
                {
                    _logService.Error(e, "Recording cleanup queue error. message=\"" + e.Message + "\"");
                }
            }
        }
        
        private void PerformCleanUp(RecordingFileQueueItem recordingFile)
        {
            try
            {
                // The status is checked again here, so an entry whose status is not None or
                // Uploaded is left alone.
                if (recordingFile.UploadStatus.CanCleanUp())
                {
                    Cleanup(recordingFile);
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Clean up failed {recordingFile.LogPath} uploadstatus={recordingFile.UploadStatus}");
            }
        }

        protected void Cleanup(RecordingFileQueueItem recordingFile)
        {
            // Sibling paths come from swapping the extension: "r.opus" yields "r.wav", "r.c9w" and
            // "r.lin".
            var wavFilePath = SystemIo.PathChangeExtension(recordingFile.Path, ".wav");
            var c9WavFilePath = SystemIo.PathChangeExtension(recordingFile.Path, ".c9w");
            TryDelete(wavFilePath);
            TryDelete(c9WavFilePath);
            TryDelete(recordingFile.Path);
            TryDelete(SystemIo.PathChangeExtension(recordingFile.Path, ".lin"));
            // Success is judged on the .wav, .c9w and recording file only; the .lin file is not
            // checked.
            if (!SystemIo.FileExists(wavFilePath) && !SystemIo.FileExists(c9WavFilePath) && !SystemIo.FileExists(recordingFile.Path))
            {
                _blockingFileCollection.UpdateDeleteToNoneStatus(recordingFile);
                _recordingIndicatorService.RecordFileDeleted(recordingFile.Path);
                return;
            }
            _blockingFileCollection.UpdateQueueTimeStamp(recordingFile.Id, 120); //temporary issue like a file lock, we want to revisit soon
        }
    }
    
    
    public static class RecordingExtensions
    {
        public static string ToFileName(this string fullFilePath)
        {
            return System.IO.Path.GetFileName(fullFilePath);
        }
        
        /// <summary>
        /// This is true once the last write time plus the timeout lies in the past. With a
        /// 30-second timeout and a last write 40 seconds ago, the difference is 10 s, so the file
        /// is ready; 20 seconds ago gives −10 s, so it is not.
        /// </summary>
        public static bool IsReady(this string file, int processLockTimeOutInSec)
        {
            var difference = (DateTime.Now - (System.IO.File.GetLastWriteTime(file) + TimeSpan.FromSeconds(processLockTimeOutInSec)));
            return difference.TotalMilliseconds > double.Epsilon;
        }

        /// <summary>
        /// Only None or Uploaded storage may be cleaned up, the states GetUploadedEntries returns.
        /// </summary>
        public static bool CanCleanUp(this RecordingStorage recordingStorage)
        {
            return recordingStorage == RecordingStorage.None || recordingStorage == RecordingStorage.Uploaded;
        }
        
    }
}
