/*
 * Coordinates the recording pipeline for one recording folder. It makes sure the folder exists,
 * then resolves each lazily injected processor and initializes it with the same path. When the
 * wave file processor raises its processed event, the local recording worker and then the cloud
 * upload worker are woken. Initialize must run before the folder contents return anything, and
 * Dispose releases the wave, local recording and queue processors in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components;
using QuabeVia.Components.ApiAnalytics;

namespace QuabeVia.Components.VoiceRecording
{
    public class RecordingUploader : IRecordingUploader
    {
        private readonly ILogService _logService;
        /// <summary>
        /// Each processor arrives wrapped in Lazy, so none of them is constructed until Initialize
        /// reads its Value.
        /// </summary>
        private readonly Lazy<ILocalRecordingProcessor> _lazyRecordingFileProcessor;
        private readonly Lazy<ICloudUploadProcessor> _lazyCloudUploadProcessor;
        private readonly Lazy<IRecordingCleanupProcessor> _lazyRecordingCleanupProcessor;
        private readonly Lazy<IRecordingQueueProcessor> _lazyRecordingQueueProcessor;
        private readonly Lazy<IC9WaveFileProcessor> _lazyC9WaveFileProcessor;
        private readonly Lazy<ICallRecordUploadRetryService> _lazyCallRecordUploadRetryService;
        private readonly Lazy<ICallRecordJanitor> _lazyCallRecordJanitor;

        /// <summary>
        /// These stay null until Initialize assigns them, which is why the folder listing and
        /// Dispose use null-conditional access.
        /// </summary>
        private IC9WaveFileProcessor _c9WaveFileProcessor;
        private ILocalRecordingProcessor _recordingFileProcessor;
        private ICloudUploadProcessor _cloudUploadProcessor;
        private IRecordingCleanupProcessor _recordingCleanupProcessor;
        private IRecordingQueueProcessor _recordingQueueProcessor;
        private ICallRecordUploadRetryService _callRecordUploadRetryService;
        private ICallRecordJanitor _callRecordJanitor;

        public RecordingUploader(ILogService logService, 
            Lazy<ILocalRecordingProcessor> recordingFileProcessor,
            Lazy<ICloudUploadProcessor> cloudUploadProcessor,
            Lazy<IRecordingCleanupProcessor> recordingCleanupProcessor,
            Lazy<IRecordingQueueProcessor> recordingQueueProcessor,
            Lazy<ICallRecordUploadRetryService> callRecordUploadRetryService,
            Lazy<ICallRecordJanitor> callRecordJanitor,
            Lazy<IC9WaveFileProcessor> lazyC9WaveFileProcessor)
        {
            _logService = logService;
            _lazyRecordingFileProcessor = recordingFileProcessor;
            _lazyRecordingQueueProcessor = recordingQueueProcessor;
            _lazyCallRecordUploadRetryService = callRecordUploadRetryService;
            _lazyCallRecordJanitor = callRecordJanitor;
            _lazyC9WaveFileProcessor = lazyC9WaveFileProcessor;
            _lazyCloudUploadProcessor = cloudUploadProcessor;
            _lazyRecordingCleanupProcessor = recordingCleanupProcessor;
        }

        public void Initialize(string recordingPath)
        {
            // The folder is created first so that every processor initialized below finds it on
            // disk. A creation failure is only logged, and initialization carries on regardless.
            SetupDirectories(recordingPath);
            
            _recordingCleanupProcessor = _lazyRecordingCleanupProcessor.Value;
            _recordingCleanupProcessor.Initialize(recordingPath);

            _c9WaveFileProcessor = _lazyC9WaveFileProcessor.Value;
            _c9WaveFileProcessor.Initialize(recordingPath);
            // Removing the handler before adding it keeps one subscription even if Initialize runs
            // on each logon, so each processed file wakes the workers once rather than once per
            // call.
            _c9WaveFileProcessor.OnWavFileProcessed -= SignalWorkerToStopWaiting;
            _c9WaveFileProcessor.OnWavFileProcessed += SignalWorkerToStopWaiting;

            _recordingQueueProcessor = _lazyRecordingQueueProcessor.Value;
            _recordingQueueProcessor.Initialize(recordingPath);

            _recordingFileProcessor = _lazyRecordingFileProcessor.Value;
            _recordingFileProcessor.Initialize(recordingPath);

            _cloudUploadProcessor = _lazyCloudUploadProcessor.Value;
            _cloudUploadProcessor.Initialize(recordingPath);

            _callRecordUploadRetryService = _lazyCallRecordUploadRetryService.Value;
            _callRecordUploadRetryService.Initialize(recordingPath);

            _callRecordJanitor = _lazyCallRecordJanitor.Value;
            _callRecordJanitor.Initialize(recordingPath);
        }

        public IEnumerable<string> GetCurrentRecordingFolderContents()
        {
            // Gives an empty sequence rather than null when Initialize has not run yet.
            return _c9WaveFileProcessor?.GetCurrentRecordingFolderContents() ?? Enumerable.Empty<string>();
        }

        private void SetupDirectories(string recordingPath)
        {
            try
            {
                CreateIfNotExist(recordingPath);
            }
            catch (Exception e)
            {
                _logService.Error(e, "ERROR occured when creating DORBEDEX directory tree.");
            }
        }

        private void CreateIfNotExist(string directoryName)
        {
            // Directory.CreateDirectory also succeeds on a path that already exists, so this check
            // only skips the call in the common case.
            if (System.IO.Directory.Exists(directoryName))
            {
                return;
            }

            System.IO.Directory.CreateDirectory(directoryName);
        }

        public void Dispose()
        {
            _c9WaveFileProcessor?.Dispose();
            // Blocks the calling thread for 100 ms after the wave processor is disposed and before
            // the local recording and queue processors are disposed.
            Thread.Sleep(100);
            _recordingFileProcessor?.Dispose();
            _recordingQueueProcessor?.Dispose();
        }

        /// <summary>
        /// Handles the wave processor's processed event by waking the local recording worker and
        /// then the cloud upload worker.
        /// </summary>
        private void SignalWorkerToStopWaiting(object sender, EventArgs e)
        {
            _recordingFileProcessor.WakeUpWorker();
            _cloudUploadProcessor.WakeUpWorker();
        }
    }
}
