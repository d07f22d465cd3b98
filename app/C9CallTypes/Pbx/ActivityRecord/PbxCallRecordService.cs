/*
 * Turns a finished PBX recording file into a call record and uploads it. Process finds the
 * activity records whose file name matches the recording. From each one's stored history it picks
 * a start and a stop, and builds one PbxActivityRecord per matched record. When no record matches,
 * the file is left alone until its last write is ten minutes old, and is then uploaded as an
 * orphan with placeholder metadata. Upload and CreateCallRecord come from the CallRecordService
 * base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C9CallTypes.Pbx.Contracts;
using C9Logging.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Models;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.RequestInvitation;
using Newtonsoft.Json;
using Prism.Events;

namespace C9CallTypes.Pbx.ActivityRecord
{
    public class PbxCallRecordService
        : CallRecordService
    {
        /// <summary>
        /// Age, measured from the file's last write time, that a recording with no matching
        /// activity records must reach before it is treated as an orphan. It is also used to
        /// back-date an orphan whose creation time is invalid.
        /// </summary>
        private const int OrphanMinutesDelay = 10; //Minutes after last File Write Datetime.
        protected override CallRecordType CallRecordType => CallRecordType.PbxCallRecord;

        public PbxCallRecordService(ILogService logService
            , IDbActivityRecordService dbActivityRecordService
            , IDatabaseQueueManager databaseQueueManager
            , IUserPreferenceCacheService userPreferenceCacheService
            , ICallRecordUploadRetryService callRecordUploadRetryService
            , IUserInfoCacheService userInfoCacheService
            , IEventAggregator eventAggregator
            , ICallRecordHttpClient callRecordHttpClient
            , IApplicationSettingsCacheService applicationSettingsCacheService
            , ICallRecordNotificationService callRecordNotificationService
            , ISystemIOService ioService
            , IRecordingLocationService recordingLocationService
            , IInvitationService invitationService
            , IAudioProfileStore audioProfileStore)
            : base(logService
                , dbActivityRecordService
                , databaseQueueManager
                , userPreferenceCacheService
                , callRecordUploadRetryService
                , userInfoCacheService
                , eventAggregator
                , callRecordHttpClient
                , applicationSettingsCacheService
                , callRecordNotificationService
                , ioService
                , recordingLocationService
                , invitationService
                , audioProfileStore)
        {
        }


        public override bool Process(RecordingFileQueueItem queueItem
            , List<UniversalActivityRecord> fileRecords
            , out CallRecordBase processedCallRecord
            )
        {
            processedCallRecord = null;
            // Example for the prefix match below: with base name "abc1", a record file "abc12" is
            // rejected because '2' is a digit, while "abc1", "abc1_2" and "abc1.wav" are accepted.
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(queueItem.Path);
            // Matching is by prefix, so any record whose file name starts with the recording's
            // base name, not followed by a further digit, belongs to it, including rotated file names.
            var uarsForFile = fileRecords.Where(uar => uar.File != null && uar.File.StartsWith(fileNameWithoutExtension)
                && (uar.File.Length == fileNameWithoutExtension.Length || !char.IsDigit(uar.File[fileNameWithoutExtension.Length]))).ToList();
            if (!uarsForFile.Any())
            {

                //No AR's for that file, is it orphaned?
                //We will wait for the File Write Time to have lapsed by X minutes to be sure this is an orphan.
                if (queueItem.LastFileWriteTime + TimeSpan.FromMinutes(OrphanMinutesDelay) > DateTime.Now)
                {
                    // Too recent to call it an orphan, so nothing is built or uploaded and the
                    // caller is told the item was not processed.
                    return false;
                }
                processedCallRecord = ProcessOrphan(queueItem, fileNameWithoutExtension, queueItem.FileBytes);
                return true;
            }

           

            var firstRecord = uarsForFile.FirstOrDefault();
            if (firstRecord == null) return false;

            // The call record's interface and timestamp come from the first matching record only,
            // even when several segments share the file.
            var callRecord = CreateCallRecord<PbxCallRecord>(queueItem, queueItem.FileBytes, firstRecord.Iface, firstRecord.TsNow);
            var activityRecords = new List<PbxActivityRecord>();

            foreach (var uniActRecord in uarsForFile)
            {
                // Loads every stored activity record with the same UcId and Ts, so that start and
                // stop can be paired. The match alone holds just one event.
                var uarsForActRecord = DbActivityRecordService.GetUAR(uniActRecord.UcId, uniActRecord.Ts).ToList();
                // A start is chosen in priority order: an explicit "start" Cr first, then the
                // off-hold events (plain, transfer, conference). The stop below mirrors this with
                // "stop" and the on-hold events.
                var start = 
                    uarsForActRecord.FirstOrDefault(uar => string.Equals(uar.Cr, "start"))
                    ?? uarsForActRecord.FirstOrDefault(uar => string.Equals(uar.CrEvent, "offHold"))
                    ?? uarsForActRecord.FirstOrDefault(uar => string.Equals(uar.CrEvent, "offHoldXfer"))
                    ?? uarsForActRecord.FirstOrDefault(uar => string.Equals(uar.CrEvent, "offHoldConf"));

                var stop = uarsForActRecord.FirstOrDefault(uar => string.Equals(uar.Cr, "stop"))
                           ?? uarsForActRecord.FirstOrDefault(uar => string.Equals(uar.CrEvent, "onHold"))
                           ?? uarsForActRecord.FirstOrDefault(uar => string.Equals(uar.CrEvent, "onHoldXfer"))
                           ?? uarsForActRecord.FirstOrDefault(uar => string.Equals(uar.CrEvent, "onHoldConf"));

  
                if(start == null && stop == null)
                {
                    // A segment with neither a start nor a stop aborts the whole file. Segments
                    // already built in this loop are discarded and nothing is uploaded.
                    return false;
                }
                // Case that there is no stop record because DORBEDEX session went offline like during Ctrl+C or low memory on device.
                if (start != null && stop == null || start != null && start.Id == stop.Id)
                {
                    // Builds a stop from a copy of the start when no stop was found, or when the
                    // same record was picked for both.
                    var cloneStop = start.Clone() as UniversalActivityRecord;
                    if (cloneStop == null) return false;
                    cloneStop.Cr = "stop";
                    cloneStop.CrEvent = "Unspecified";
                    // The stop time is estimated from the file size. For example, 365000 bytes /
                    // 3.65 adds 100000 to the start's TsNow. Convert.ToInt64 rounds the decimal
                    // quotient rather than truncating it.
                    cloneStop.TsNow = start.TsNow + Convert.ToInt64(queueItem.FileBytes.Length / 3.65m);
                    stop = cloneStop;

                }

                // This can only be hit when a stop was found but no start, because every case with
                // a start gets a stop above.
                if (start == null)
                {
                    _logService.Error("Pbx CR Process: unable to find start AR for file: "+ fileNameWithoutExtension);
                    return false;
                }
                var startTime = start.TsNow;
                var stopTime = stop.TsNow;
                // UcId joins the call id with its timestamp, so each segment of one call (for
                // example after a file rotation) gets a distinct id. Duration is the difference of
                // the two TsNow values, so start 1000 and stop 6000 give 5000.
                activityRecords.Add(new PbxActivityRecord
                {
                    UcId = start.UcId + start.Ts
                    , UserNumber = start.MyNumber
                    , StartAction = start.CrEvent
                    , StopAction = stop.CrEvent
                    , StartTime = start.TsNow
                    , StopTime = stop.TsNow
                    , Duration = stopTime - startTime
                    , FarEndUsers = GetPbxFarEndusers(stop.FarEndUsers)
                    , Ts = start.Ts
                });
            }

            callRecord.ActivityRecords = activityRecords;
            // The record is uploaded here, before it is returned to the caller.
            Upload(callRecord, queueItem.FileBytes);
            processedCallRecord = callRecord;

            return true;
        }

        /// <summary>
        /// Builds and uploads a record for a recording that no activity record refers to. It
        /// returns null without uploading when the file is gone, and Process still reports true in
        /// that case.
        /// </summary>
        private CallRecordBase ProcessOrphan(RecordingFileQueueItem queueItem, string fileNameWithoutExtension , byte[] fileBytes)
        {
            if (!queueItem.FileExists())
            {
                _logService.Error("ProcessOrphan error='Processing an orphan record for a file that does not exist' filename=" + queueItem.Path);
                return null;
            }

            CallRecordBase callRecord;
           
            var creationTimeUtc = queueItem.FileCreationTimeUtc;
           
          
            // A creation year of 1601 is treated as invalid, as the log says. The time is replaced
            // with now minus the orphan delay, so the record still gets a plausible start.
            if (creationTimeUtc.Year == 1601)
            {
                _logService.Error(string.Format("ProcessOrphan error='CreationDate is invalid' filename={0} createionTimeUtc={1:u}", queueItem.Path , creationTimeUtc));
               
                creationTimeUtc = DateTime.Now.AddMinutes(-OrphanMinutesDelay);
            }
          
            // Milliseconds since 1970-01-01 (Unix epoch). For example, a creation time of
            // 1970-01-01 00:00:05 gives 5000.
            var tsNow = (long)(creationTimeUtc - new DateTime(1970, 1, 1)).TotalMilliseconds;
            var mediaDurationMilliseconds = queueItem.MediaDurationMilliseconds;

            // File names starting with "sdt", in any case, get a full PBX record on the selected
            // audio profile's default PBX device, with one placeholder segment spanning the media
            // duration. Any other name gets a base record with interface -1.
            if (fileNameWithoutExtension.ToLower().StartsWith("sdt"))
            {
                callRecord = CreateCallRecord<PbxCallRecord>(queueItem, fileBytes, AudioProfileStore.SelectedAudioProfile.DefaultPbxDevice , tsNow);
                callRecord.ActivityRecords = new[]
                {
                    new PbxActivityRecord
                    {
                        // A fresh 32-hex-digit id with no hyphens, since there is no real call id
                        // to reuse.
                        UcId = Guid.NewGuid().ToString("N")
                        , StartAction = "N/A"
                        , StopAction = "N/A"
                        , UserNumber = "N/A"
                        , Duration = mediaDurationMilliseconds
                        , StartTime = tsNow
                        , StopTime = tsNow + mediaDurationMilliseconds
                        , FarEndUsers =  new []{new PbxFarEndUserInformation{ConnectedNumber = "N/A" , ContactName = "N/A", Name = "N/A"}}
                    }
                };

                

            }
            else
            {
                callRecord = CreateCallRecord<CallRecordBase>(queueItem, fileBytes , -1 , tsNow);
                callRecord.ActivityRecords = new[]
                {
                    new ActivityRecordBase
                    {
                        FarEndUsers =  new []{new PbxFarEndUserInformation{ConnectedNumber = "N/A" , ContactName = "N/A" , Name = "N/A"}}
                    }
                };
            }


            Upload(callRecord, fileBytes);

            return callRecord;
        }

        /// <summary>
        /// When enhanced metadata is off (EnableEnhancedMetadata is 0), far-end details are dropped
        /// and an empty list is returned. Otherwise the stored JSON is parsed as a list of far-end
        /// users.
        /// </summary>
        private List<PbxFarEndUserInformation> GetPbxFarEndusers(string farEndUsersJson)
        {
            if (UserPreferenceCacheService.CallAnalytics.EnableEnhancedMetadata == 0)
            {
                return new List<PbxFarEndUserInformation>();
            }

            return JsonConvert.DeserializeObject<List<PbxFarEndUserInformation>>(farEndUsersJson);
        }
    }
}
