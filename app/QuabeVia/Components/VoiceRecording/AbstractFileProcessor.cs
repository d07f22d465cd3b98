/*
 * Base class for background processors that work through a recording directory on a dedicated
 * thread. The constructor creates the thread around the abstract OnThread and names it after the
 * concrete type. Initialize stores the directory, picks the upload strategy from preferences and
 * starts the thread if it is not already alive. Dispose cancels the shared token, joins the thread
 * for up to ThreadJoinWaitTime and then calls the OnDispose hook. Helper methods delete files
 * through the current IO strategy and detect a file that is still held open.
 */
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Models;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.UserPreferences;

namespace QuabeVia.Components.VoiceRecording
{
    public abstract class AbstractFileProcessor
    {
        /// <summary>
        /// All three values are milliseconds: 60 s, 5 s and 10 s.
        /// </summary>
        protected const int ErrorWaitTime = 60000;
        protected const int DirectoryPollingWaitTime = 5000;
        protected const int ThreadJoinWaitTime = 10000;
        /// <summary>
        /// Set by Initialize; null before then.
        /// </summary>
        protected String RecordingDirectory;
        protected readonly ILogService _logService;
        protected readonly IUserPreferenceCacheService UserPreferenceCacheService;
        protected readonly IRecordingLocationService RecordingLocationService;
        protected readonly ISystemIOService SystemIo;
        protected readonly Thread Thread;
        protected Regex FileNameRegex { get; }
        protected RecordingStorage UploadStrategy { get; private set; }

        /// <summary>
        /// Cancellation to stop threading operations.
        /// </summary>
        protected readonly CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();

        protected AbstractFileProcessor(
            ILogService logService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ISystemIOService systemIoService,
            Regex fileNameRegex, IRecordingLocationService recordingLocationService)
        {
            _logService = logService;
            UserPreferenceCacheService = userPreferenceCacheService;
            SystemIo = systemIoService;
            FileNameRegex = fileNameRegex;
            RecordingLocationService = recordingLocationService;
            // Created here but started only by Initialize.
            Thread = new Thread(OnThread) { Name = GetType().Name };
        }

        protected abstract void OnThread();

        /// <summary>
        /// Calling this again while the thread runs updates the directory and strategy but does not
        /// start a second thread.
        /// </summary>
        public virtual void Initialize(String recordingDirectory)
        {
            RecordingDirectory = recordingDirectory;
            SetUploadStrategy();

            if (Thread != null && Thread.IsAlive)
                return;

            InitializeResetEvent();
            Thread?.Start();
        }

        /// <summary>
        /// Subclasses return true to have WaitHandler created before the thread starts.
        /// </summary>
        protected virtual bool EnableResetEvent
        {
            get { return false; }
        }

        private void InitializeResetEvent()
        {
            if (EnableResetEvent)
                WaitHandler = new AutoResetEvent(false);
        }

        protected void TryDelete(String fileName, int? logId = null)
        {
            try
            {
                // Failures are logged, with the log ID when one is given, and are not rethrown.
                RecordingLocationService.GetIoStrategy().TryDelete(fileName, logId);
            }
            catch (Exception x)
            {
                _logService.Error(x, $"FAILED to delete FileName={fileName.ToFileName()} {(logId != null ? $"logID={logId}" : String.Empty)}");
            }
        }

        /// <summary>
        /// Any failure to open the file counts as locked, including a missing file or denied
        /// access.
        /// </summary>
        protected Boolean IsFileLocked(String path)
        {
            try
            {
                using (System.IO.File.OpenRead(path))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                //Expected that the file would be locked until the append is finished.
                return true;
            }
        }

        public void Dispose()
        {
            // The cancel, join and handler close happen only while the thread is alive; OnDispose
            // runs in either case.
            if (Thread != null && Thread.IsAlive)
            {
                CancellationTokenSource.Cancel(false);
                Thread?.Join(ThreadJoinWaitTime);

                WaitHandler?.Close();
                WaitHandler = null;
            }

            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }

        private void SetUploadStrategy()
        {
            // Only an explicit false forces Local storage; a null setting falls through to the
            // analytics storage, which itself defaults to Local.
            if (UserPreferenceCacheService?.General?.VoiceRecording == false)
            {
                UploadStrategy = RecordingStorage.Local;
                return;
            }

            UploadStrategy = UserPreferenceCacheService?.CallAnalytics?.GetRecordingStorage() ?? RecordingStorage.Local;
        }
        protected AutoResetEvent WaitHandler { get; set; }
    }
}
