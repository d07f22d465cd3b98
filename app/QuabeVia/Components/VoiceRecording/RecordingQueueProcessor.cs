/*
 * Watches the recording directory for .opus and .mp4 files that belong to the current user, and
 * passes them to the shared blocking file collection for upload. Initialize logs how many matching
 * files are already there, then calls the base Initialize. OnThread is the background loop: it
 * rescans the directory every five seconds until the base class's cancellation source is
 * signalled. A file is queued only when both its readiness check and its lock check pass. If a
 * queue entry with the same extensionless name already exists, the new file is deleted instead of
 * queued.
 */
using System;
using System.IO;
using System.Linq;
using C9Logging.Contracts;
using System.Text.RegularExpressions;
using System.Threading;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Models;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Extensions;

namespace QuabeVia.Components.VoiceRecording
{
    public class RecordingQueueProcessor : AbstractFileProcessor, IRecordingQueueProcessor
    {
        private readonly IBlockingFileCollection _blockingFileCollection;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ITaskFactory _taskFactory;
        private const int ProcessLockTimeOutSecs = 5;
        private readonly IRecordingLocationService _recordingLocationService;
        /// <summary>
        /// The base constructor receives a case-insensitive pattern that accepts paths ending in
        /// .opus or .mp4. It also receives the location service, which is kept here as well for
        /// deleting duplicates.
        /// </summary>
        public RecordingQueueProcessor(
            ILogService logService, 
            IUserPreferenceCacheService userPreferenceCacheService,
            ISystemIOService systemIoService,
            IUserInfoCacheService userInfoCacheService,
            IBlockingFileCollection blockingFileCollection, 
            ITaskFactory taskFactory, 
            IRecordingLocationService recordingLocationService) : base(logService, userPreferenceCacheService, systemIoService,new Regex(".*\\.(opus|mp4)$", RegexOptions.IgnoreCase), recordingLocationService)
        {
            _recordingLocationService = recordingLocationService;
            _taskFactory = taskFactory;
            _userInfoCacheService = userInfoCacheService;
            _blockingFileCollection = blockingFileCollection;
        }

        public override void Initialize(string recordingPath)
        {
            // Initial recording count in directory
            var count = SystemIo.DirectoryEnumerateFiles(recordingPath).Count(p => FileNameRegex.IsMatch(p));
            _logService.Info($"Pending m4a/opus recording queue count={count}");
            base.Initialize(recordingPath);
        }

        protected override void OnThread()
        {
            var loopThread = true;
            while (loopThread)
            {
                try
                {
                    if (CancellationTokenSource.IsCancellationRequested)
                    {
                        loopThread = false;
                        break;
                    }
                    // Only paths with the cached user name between hyphens are taken, so other
                    // users' recordings in the same folder are left alone. If no user is cached,
                    // the name interpolates as empty and the fragment becomes "--".
                    var files = SystemIo
                        .DirectoryEnumerateFiles(RecordingDirectory)
                        .Where(p => FileNameRegex.IsMatch(p) &&
                                    p.Contains($"-{_userInfoCacheService?.Value?.UserName}-"));
                    
                    foreach (var filePath in files)
                    {
                        var fileSizeNotChanged = filePath.IsReady(ProcessLockTimeOutSecs);
                        var isFileLocked = IsFileLocked(filePath);
                        // A file that fails either check is left untouched and is looked at again
                        // on the next scan, five seconds later.
                        if (fileSizeNotChanged && !isFileLocked)
                        {
                            //Check if the file already exists in blocking queue
                            if (!_blockingFileCollection.IsExists(SystemIo.PathGetFileNameWithoutExtension(filePath)))
                                _blockingFileCollection.Enqueue(new RecordingFileQueueItem { Path = filePath, UploadStatus = UploadStrategy });
                            else
                            {
                                _logService.Warn("Recording file already exists in queue and is being deleted. FileName="+filePath);
                                _recordingLocationService.GetIoStrategy().TryDelete(filePath);
                            }
                                
                        }
                    }

                    // Pauses five seconds between scans. The cancellation token is passed so that
                    // a shutdown request is tied to the wait.
                    _taskFactory.Delay(TimeSpan.FromMilliseconds(5000), CancellationTokenSource.Token).WaitAndHandleException();
                }
                catch (OperationCanceledException ex)
                {
                    loopThread = false;
                    _logService.Warn($"Recording queue consumption cancelled. message=\"{ex.Message}\"");
                    break;
                }
                catch (Exception ex)
                {
                    _logService.Error( $"Recording queue error. message=\"{ex.Message}\"");
                    // After any error other than cancellation, the loop starts its next scan at
                    // once, without the five-second pause.
                    continue;
                }
            }
        }

        
    }
}
