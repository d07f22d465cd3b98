/*
 * Prepares the recording folder through the recording service manager, keeps its path, and watches
 * free space on that drive. RecordingFolderSetup sets RecordingPath, IsServiceSetup and
 * IsInitialized. IsLowOnDiskSpaceAsync reads RecordingPath and rewrites _diskSpaceCheckDelay,
 * which sets the next wait of the background loop started by StartDiskSpaceTask; that loop
 * publishes a LogOff event whenever space is low. OnLogOff cancels the loop, and
 * GetRecordingFileExpiryInSecs separately picks a file expiry clamped to 180 to 900 seconds.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Events;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using Prism.Events;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.VoiceRecording
{
    /// <summary>
    /// Does 2 things:
    ///   1. Give the local recording service location setup by recording service manager
    ///   2. Monitor that location and issue logout if disk space critically low which would prevent recording
    /// </summary>
    public class RecordingLocationService : IRecordingLocationService
    {
        private const int MinExpirty = 180; //3 min
        private const int MaxExpirty = 900; //15 min

        /// Using 120 MB as Low on disk space reference for recording when user in recorder mode 
        /// At 8k call, the recording file size is about 60KB/min, so this should be able to take recording for a while.
        private const int MinDiskSpaceForLog = 120000000;

        private readonly ILogService _logService;
        private readonly IRecordingServiceManager _recordingServiceManager;
        private readonly ISystemService _systemService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ITaskFactory _taskFactory;
        private readonly INotificationService _notificationService; 
        private readonly IApplicationParameters _applicationParameters;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Cancels the running disk space loop; it is replaced on each StartDiskSpaceTask and
        /// cleared by OnLogOff.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Seconds between disk checks; it starts at 60 and is rewritten by each
        /// IsLowOnDiskSpaceAsync call.
        /// </summary>
        private double _diskSpaceCheckDelay = 60;

        public RecordingLocationService(
            ILogService logService,
            IRecordingServiceManager recordingServiceManager,
            IUserPreferenceCacheService userPreferenceCacheService,
            ISystemService systemService,
            IAppSettingsService appSettingsService,
            IEventAggregator eventAggregator,
            ITaskFactory taskFactory,
            INotificationService notificationService,
            IApplicationParameters applicationParameters)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _systemService = systemService;
            _appSettingsService = appSettingsService;
            _eventAggregator = eventAggregator;
            _taskFactory = taskFactory;
            _notificationService = notificationService;
            _applicationParameters = applicationParameters;
            _recordingServiceManager = recordingServiceManager;
        }

        /// <summary>
        /// Returns VoiceRecordingDisabled with no state change when voice recording is off. A
        /// failed folder setup returns FortifyNotSetupCorrectly and leaves RecordingPath and
        /// IsInitialized as they were. On success the path is stored before any disk check, so
        /// DiskFull can come back with IsInitialized already true.
        /// </summary>
        public async Task<RecordingFileStorage> RecordingFolderSetup(Gateway.UserInfo userInfo)
        {
            if (!_userPreferenceCacheService.General.VoiceRecording)
            {
                return RecordingFileStorage.VoiceRecordingDisabled;
            }

            var setupResult = _recordingServiceManager.SetupRecordingFolder(userInfo.UserName);
            if (!setupResult.IsSuccess)
            {
                IsServiceSetup = false;
                return RecordingFileStorage.FortifyNotSetupCorrectly;
            }
            // IsServiceSetup is true only for a non-local folder, and it decides between
            // SetupOnService and SetupOnApp below.
            IsServiceSetup = !setupResult.IsLocal;
            RecordingPath = setupResult.RecordingPath;
            IsInitialized = true;

            var checkDiskSpacePerFirm = userInfo.LoginInfo.FirmRecordingFailureDisable;
            // The firm flag short-circuits the check, so the drive is queried only when the flag
            // is set.
            if (checkDiskSpacePerFirm && await IsLowOnDiskSpaceAsync())
            {
                return RecordingFileStorage.DiskFull;
            }

            return IsServiceSetup ? RecordingFileStorage.SetupOnService : RecordingFileStorage.SetupOnApp;
        }

        public void StartDiskSpaceTask()
        {
            if (!_userPreferenceCacheService.General.VoiceRecording)
            {
                return;
            }

            // Any earlier loop's token is cancelled before a new source is created, so a restart
            // signals the old loop to stop.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            // The loop holds its own source, so it keeps checking that token even after the field
            // is replaced or set to null.
            var localCancellationTokenSource = _cancellationTokenSource;
            _taskFactory.StartNew(async (o) =>
           {
               while (true)
               {
                   try
                   {
                       // The delay is read on every pass, so the wait chosen by the previous check
                       // applies to this one.
                       await _taskFactory.Delay(TimeSpan.FromSeconds(_diskSpaceCheckDelay), localCancellationTokenSource.Token);
                       if (localCancellationTokenSource?.IsCancellationRequested ?? false)
                           break;

                       if (await IsLowOnDiskSpaceAsync())
                       {
                           var evt = new LogOffMessage("Dalmemex detects that your disk is full. Your access has temporarily been suspended. Please contact your IT support to resolve this issue.", false);
                           // The loop does not stop after publishing, so while space stays low a
                           // LogOff is published again on every pass, 60 seconds apart.
                           _eventAggregator.GetEvent<LogOff>().Publish(evt);
                       }
                   }
                   catch (AggregateException ex)
                   {
                       // Any exception ends the loop, and disk monitoring stays off until
                       // StartDiskSpaceTask runs again. An AggregateException is logged once as a
                       // whole and then once per flattened inner exception.
                       _logService.Error(ex);
                       foreach (var iex in ex.Flatten().InnerExceptions)
                       {
                           _logService.Error(iex, "DORBEDEX Recording Folder Disk Space Check Stopped, message=" + iex.Message);
                       }
                       break;
                   }
                   catch (Exception ex)
                   {
                       _logService.Error(ex, "DORBEDEX Recording Folder Disk Space Check stopped, message=" + ex.Message);
                       break;
                   }
               }
           }, creationOptions: TaskCreationOptions.LongRunning);
        }

        public ILocalServiceIoStrategy GetIoStrategy()
        {
            return _recordingServiceManager.GetIoStrategy();
        }

        public bool IsServiceSetup { get; private set; }

        /// <summary>
        /// The user preference counts only when cloud storage is enabled and automation mode is
        /// off; a missing CallAnalytics counts as disabled. A zero falls back to the app setting,
        /// or to 900 when that setting has no value. A value of 60 then becomes 180, and 1200
        /// becomes 900.
        /// </summary>
        public int GetRecordingFileExpiryInSecs()
        {
            int recordingFileExpiryInSeconds = 0;

            if ((_userPreferenceCacheService?.CallAnalytics?.IsCloudStorageEnabled()).GetValueOrDefault() && !_applicationParameters.AutomationMode)
            {
                recordingFileExpiryInSeconds = _userPreferenceCacheService.General.RecordingFileExpiryInSeconds;
            }

            if (recordingFileExpiryInSeconds == 0)
            {
                recordingFileExpiryInSeconds = _appSettingsService.Get(IntegerAppSetting.RecordingFileExpiryInSeconds).GetValueOrDefault(MaxExpirty);
            }

            recordingFileExpiryInSeconds = EnforceExpiryLimits(recordingFileExpiryInSeconds);

            return recordingFileExpiryInSeconds;
        }

        /// <summary>
        /// Races the free space query against a 5 second delay. A timeout or a -1 result is treated
        /// as not low and pushes the next check out to 300 seconds.
        /// </summary>
        private async Task<bool> IsLowOnDiskSpaceAsync()
        {
            var getDriveSpaceTask = _systemService.GetAvailableDriveSizeInBytes(RecordingPath);
            await _taskFactory.WhenAny(new Task[] { getDriveSpaceTask, _taskFactory.Delay(TimeSpan.FromSeconds(5)) });

            if (!getDriveSpaceTask.IsCompleted)
            {
                _logService.Warn("Drive size info query timed out. Path=" + RecordingPath);
                _diskSpaceCheckDelay = 300;
                return false;
            }

            if (getDriveSpaceTask.Result == -1)
            {
                _logService.Warn("Drive size info couldn't get drive size. Path=" + RecordingPath);
                _diskSpaceCheckDelay = 300;
                return false;
            }

            // Above 120,000,000 bytes space is not low, and up to twice that a warning
            // notification is also published. The next delay scales with free space: 200,000,000
            // bytes gives 100 seconds, and 600,000,000 or more gives the 300 second cap.
            if (getDriveSpaceTask.Result > MinDiskSpaceForLog)
            {
                if (getDriveSpaceTask.Result <= MinDiskSpaceForLog * 2L)
                {
                    _notificationService.Publish("Low disk space detected on the storage drive for recording files. Trader will stop working if it falls below the minimum threshold of 120MB.", NotificationLevel.Warning, true, false, false, null);
                }

                _logService.Info(string.Format("Drive size info from path={0}; {1}", RecordingPath, getDriveSpaceTask.Result));
                _diskSpaceCheckDelay = Math.Min(300, getDriveSpaceTask.Result * 5e-7);
                return false;
            }

            // At or below the threshold the check reports low space, and the next check comes
            // after 60 seconds.
            _diskSpaceCheckDelay = 60;
            _logService.Warn(string.Format("Drive size info from path={0}; Not enough space: {1}", RecordingPath, getDriveSpaceTask.Result));
            return true;
        }

        private static int EnforceExpiryLimits(int recordingFileExpiryInSeconds)
        {
            if (recordingFileExpiryInSeconds < MinExpirty)
            {
                recordingFileExpiryInSeconds = MinExpirty;
            }

            if (recordingFileExpiryInSeconds > MaxExpirty)
            {
                recordingFileExpiryInSeconds = MaxExpirty;
            }

            return recordingFileExpiryInSeconds;
        }

        public bool IsInitialized { get; private set; }

        public string RecordingPath { get; private set; }

        public void OnLogOff()
        {
            // Setting the field to null after disposal lets a later StartDiskSpaceTask skip the
            // cancel and dispose of this source.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
        }
    }
}
