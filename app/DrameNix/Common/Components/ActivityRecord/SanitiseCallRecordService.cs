/*
 * Repairs the local call and activity record store in a fixed order. First, every unmatched
 * activity record is handed to the call record manager. Next, each incomplete call record is
 * logged with its activity record notes, marked ready for upload, and passed to the recording
 * indicator. Finally, the call records pending upload are checked against the user's voice
 * recording preference and the presence of their recording files. Recorded ones without a usable
 * file fall back to plain call record uploads, and force-recorded ones are deleted along with
 * their activity records.
 */
using System.Linq;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.RecordingIndicator;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using Newtonsoft.Json;

namespace DrameNix.Common.Components.ActivityRecord
{
    public class SanitiseCallRecordService : ISanitiseCallRecordService
    {
        private readonly IDbActivityRecordService _dbActivityRecordService;
        private readonly IDbCallRecordService _dbCallRecordService;
        private readonly ILogService _logService;
        private readonly IBlockingFileCollection _blockingFileCollection;
        private readonly ISystemIOService _systemIoService;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IRecordingIndicatorService _recordingIndicatorService;
        private readonly ICallRecordManager _callRecordManager;

        public SanitiseCallRecordService(IDbActivityRecordService dbActivityRecordService,
            ICallRecordManager callRecordManager,
            IDbCallRecordService dbCallRecordService,
            ILogService logService,
            IBlockingFileCollection blockingFileCollection,
            ISystemIOService systemIoService,
            IRecordingLocationService recordingLocationService,
            IUserInfoCacheService userInfoCacheService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IRecordingIndicatorService recordingIndicatorService)
        {
            _dbActivityRecordService = dbActivityRecordService;
            _callRecordManager = callRecordManager;
            _dbCallRecordService = dbCallRecordService;
            _logService = logService;
            _blockingFileCollection = blockingFileCollection;
            _systemIoService = systemIoService;
            _recordingLocationService = recordingLocationService;
            _userInfoCacheService = userInfoCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _recordingIndicatorService = recordingIndicatorService;
        }

        public void Sanitise()
        {
            _logService.Info("Sanitise Call Records started");

            _logService.Info("Sanitise Call Records. Parsing all Activity Records");
            // ToList copies all results before parsing starts, so the loop walks a fixed list.
            foreach (var activityRecord in _dbActivityRecordService.GetAllUnMatchedActivityRecords().ToList())
            {
                _callRecordManager.ParseActivityRecord(activityRecord);
            }

            // This runs after parsing, so the incomplete set reflects whatever the parsing step
            // changed in the store.
            foreach (var incompleteCallRecord in _dbCallRecordService.GetIncompleteCallRecords().ToList())
            {
                // The activity records are fetched only so their Notes can go into the warning as
                // a JSON array; they are not modified.
                var activityRecords = _dbActivityRecordService.GetAllArForCallRecord(incompleteCallRecord.UcId, incompleteCallRecord.Ts, _userInfoCacheService.Value.UserName);
                new LogEventBuilder(_logService)
                    .Message("Incomplete call record discovered at login. Marking as Ready for Upload.")
                    .Property("C9Ref", incompleteCallRecord.C9RefNum)
                    .Property("UcId", incompleteCallRecord.UcId)
                    .Property("Ts", incompleteCallRecord.Ts)
                    .Property("Notes", JsonConvert.SerializeObject(activityRecords.Select(ar => ar.Notes)))
                    .Warn();
                // The record is marked ready for upload as it is, without being completed, and
                // then the recording indicator is given its recording file.
                _dbCallRecordService.UpdateCallRecord(incompleteCallRecord.Id, readyForUpload: true);
                
                _recordingIndicatorService.SetReadyToUpload(incompleteCallRecord.RecordingFile);
            }

            // Only records with Recording or ForceRecording as their upload source are acted on
            // below; records with any other source are left unchanged in both branches.
            var callRecordsForUpload = _dbCallRecordService.GetCallRecordsForUpload(true);
            // With voice recording turned off, no file check is made. Recording entries are
            // downgraded to CallRecord uploads and their file stays on disk, while ForceRecording
            // entries are removed.
            if (!_userPreferenceCacheService.General.VoiceRecording)
            {
                foreach (var cr in callRecordsForUpload)
                {
                    switch (cr.UploadSource)
                    {
                        case UploadSource.Recording:
                            new LogEventBuilder(_logService)
                                .Message("Recording disabled for user. Recording File will remain on disk. Activity Records will be uploaded separately.")
                                .Property("Recording_File", cr.RecordingFile)
                                .Property("C9Ref", cr.C9RefNum)
                                .Property("UcId", cr.UcId)
                                .Property("Ts", cr.Ts)
                                .Warn();
                            _dbCallRecordService.UpdateCallRecord(cr.Id, uploadSource: UploadSource.CallRecord);
                            break;
                        case UploadSource.ForceRecording:
                            // The call record row is deleted, and so are the activity records
                            // matched by the same UcId and Ts.
                            _dbCallRecordService.DeleteCallRecord(cr.Id);
                            _dbActivityRecordService.DeleteActivityRecordsForCallRecord(cr.UcId, cr.Ts);
                            break;
                    }
                }
            }
            else
            {
                foreach (var cr in callRecordsForUpload)
                {
                    // && binds tighter than ||, so the file counts as missing if the name is
                    // empty, or if it is neither in the blocking file collection nor present under
                    // the recording path. For example, a name found on disk but not in the
                    // collection counts as present, and the record is left alone.
                    if (string.IsNullOrEmpty(cr.RecordingFile) 
                            || !_blockingFileCollection.IsExists(cr.RecordingFile) 
                            && !_systemIoService.FileExists(_systemIoService.PathCombine(_recordingLocationService.RecordingPath, cr.RecordingFile)))
                    {
                        switch (cr.UploadSource)
                        {
                            case UploadSource.Recording:
                                var activityRecords = _dbActivityRecordService.GetAllArForCallRecord(cr.UcId, cr.Ts, _userInfoCacheService.Value.UserName);
                                new LogEventBuilder(_logService)
                                    .Message("Recording File missing for recorded Call Record. Activity Records will be uploaded separately.")
                                    .Property("Recording_File", cr.RecordingFile)
                                    .Property("C9Ref", cr.C9RefNum)
                                    .Property("UcId", cr.UcId)
                                    .Property("Ts", cr.Ts)
                                    .Property("Notes", JsonConvert.SerializeObject(activityRecords.Select(ar => ar.Notes)))
                                    .Warn();
                                // This is the same downgrade as when recording is off, but here
                                // the activity record Notes are logged as well.
                                _dbCallRecordService.UpdateCallRecord(cr.Id, uploadSource: UploadSource.CallRecord);
                                break;
                            case UploadSource.ForceRecording:
                                _dbCallRecordService.DeleteCallRecord(cr.Id);
                                _dbActivityRecordService.DeleteActivityRecordsForCallRecord(cr.UcId, cr.Ts);
                                break;
                        }
                    }
                }
            }

            _logService.Info("Sanitise Call Records complete");
        }
    }
}
