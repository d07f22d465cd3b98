/*
 * Turns one queued intercom recording file into an uploaded ring-down call record. Process finds
 * the first activity record whose File starts with the recording's stem and whose Cr is start or
 * connect, then loads its related records through GetUAR. It merges far-end users from all of
 * them, picks one start and one stop, and builds a single IntercomActivityRecord with
 * CreateActivityRecord before calling Upload. With no such record it waits until the file has gone
 * unwritten for OrphanMinutesDelay minutes plus 10 seconds, then calls ProcessOrphan, which
 * uploads only names beginning with icm. A false return means nothing was uploaded on this pass.
 */
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Events;
using Newtonsoft.Json;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C9Logging.Contracts;

namespace QuabeVia.Components.ApiAnalytics
{
    public class IntercomCallRecordService : CallRecordService
    {
        /// <summary>
        /// Minutes before an unmatched file counts as an orphan; Process adds 10 seconds, giving
        /// 910 seconds, the same figure used for the missing-stop wait.
        /// </summary>
        private const int OrphanMinutesDelay = 15;

        protected override CallRecordType CallRecordType => CallRecordType.Intercom;

        public IntercomCallRecordService(
            ILogService logService, 
            IDbActivityRecordService dbActivityRecordService,
            IDatabaseQueueManager databaseQueueManager, 
            IUserPreferenceCacheService userPreferenceCacheService,
            ICallRecordUploadRetryService callRecordUploadRetryService, 
            IUserInfoCacheService userInfoCacheService,
            IEventAggregator eventAggregator,
            ICallRecordHttpClient callRecordHttpClient,
            IApplicationSettingsCacheService applicationSettingsCacheService, 
            ICallRecordNotificationService callRecordNotificationService, 
            ISystemIOService ioService, 
            IRecordingLocationService recordingLocationService, 
            IInvitationService invitationService,
            IAudioProfileStore audioProfileStore) : base(
                logService, dbActivityRecordService, databaseQueueManager, userPreferenceCacheService,
                callRecordUploadRetryService, userInfoCacheService, eventAggregator,
                callRecordHttpClient, applicationSettingsCacheService,
                callRecordNotificationService, ioService, recordingLocationService,invitationService, audioProfileStore)
        {
        }

        /// <summary>
        /// Matching has no digit check after the stem, so a record naming icm12.wav also satisfies
        /// a stem of icm1. Only the first matching record is used, and the call record carries a
        /// single start and stop pair.
        /// </summary>
        public override bool Process(RecordingFileQueueItem queueItem, List<UniversalActivityRecord> fileRecords,
            out CallRecordBase processedCallRecord)
        {
            processedCallRecord = null;

            var recordingFileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(queueItem.Path);

            // There will always be at least 1 AR for the file so we need to determine if it is a start, stop or start/stop file
            // to figure out how where to go
            var fileRecord =
                fileRecords.FirstOrDefault(
                    uar =>
                        uar.File != null && uar.File.StartsWith(recordingFileNameWithoutExtension) && (uar.Cr == "start" || uar.Cr == "connect"));

            if (fileRecord == null)
            {
                const int delayMinutes = OrphanMinutesDelay;

                // if we wait a while, it will upload as an orphan record
                if (queueItem.LastFileWriteTime + 
                    TimeSpan.FromSeconds(delayMinutes*60 + 10) > DateTime.Now)
                {
                    return false;
                }

                // send a record with no start time
                processedCallRecord = ProcessOrphan(queueItem, recordingFileNameWithoutExtension, queueItem.FileBytes);
                return true;
            }

            // Only the matched record's UcId and Ts drive this lookup; the start or connect test
            // above just locates that record.
            var callRecords = DbActivityRecordService.GetUAR(fileRecord.UcId, fileRecord.Ts).ToList();

            // Accepted start events are Initiated, recFileChg and every entry of
            // IntercomActivityRecordService.LocalAnswered; a record with Cr "start" but any other
            // event is skipped.
            var crStartEvents = new List<string>
            {
                "Initiated",
                "recFileChg"
            }.Concat(C9CallTypes.Intercom.ActivityRecord.IntercomActivityRecordService.LocalAnswered).ToList();

            var startRecord = callRecords.FirstOrDefault(uar => 
                string.Equals(uar.Cr, "start") && crStartEvents.Contains(uar.CrEvent));

            // The stop is the first record whose Cr is exactly "stop", whatever its CrEvent.
            var stopRecord = callRecords.FirstOrDefault(uar => string.Equals(uar.Cr, "stop"));
            var farEndUsers = new List<FarEndUserInformation>();

            // Far-end users from every related record are merged, keeping the first entry per
            // Name, so two records each naming Ann yield one Ann. With EnableEnhancedMetadata at 0
            // the list stays empty.
            foreach (var record in callRecords)
            {
                foreach (var farEndUser in GetFarEndusers(record.FarEndUsers))
                {
                    if (farEndUsers.All(a => a.Name != farEndUser.Name))
                    {
                        farEndUsers.Add(farEndUser);
                    }
                }
            }

            // this handles call records without an actual duration
            // the duration is not sent by ICM anymore
            // this is a 'best guess' algorithm until we have a 'better guess'
            if (stopRecord == null)
            {
                // we still have to wait...
                if (DateTime.Now - queueItem.LastFileWriteTime < TimeSpan.FromSeconds(910))
                {
                    // Without a stop the file is held until it has gone 910 seconds unwritten, so
                    // a file last written at 10:00:00 waits until 10:15:10. After that a stop is
                    // estimated below, or the file fails when there is no start either.
                    return false;
                }
            }

            // cloned record has been updated with a new Ts
            if (startRecord != null && stopRecord == null || startRecord != null && startRecord.Id == stopRecord.Id)
            {
                // The Id comparison runs only when stopRecord is non-null, because the first &&
                // pair short-circuits. The estimate adds file size over 3.65 to the start's TsNow,
                // so 36,500 bytes adds 10,000.
                stopRecord = startRecord.Clone() as UniversalActivityRecord;

                if (stopRecord == null)
                {
                    return false;
                }

                stopRecord.Cr = "stop";
                stopRecord.CrEvent = "Unspecified";
                stopRecord.TsNow =  startRecord.TsNow + Convert.ToInt64((decimal)queueItem.FileBytes.Length / 3.65m);
            }

            // This is reached when no accepted start event exists, even if a stop does; nothing is
            // uploaded.
            if (startRecord == null)
            {
                _logService.Error("Icm CR Process: unable to find start AR for file: " + recordingFileNameWithoutExtension);
                return false;
            }

            // ButtonName and UcId come from the start record, while the call record's interface
            // comes from the matched file record and its time from the start's TsNow.
            var buttonName = startRecord.ButtonName;
            var ucId = startRecord.UcId;

            var callRecord = CreateCallRecord<RingDownCallRecord>(queueItem, queueItem.FileBytes,
                fileRecord.Iface, startRecord.TsNow);

            // A LocalAnswered event is rewritten to Answered on the start record itself. This
            // happens after it has qualified the start and before CreateActivityRecord copies it
            // into StartAction.
            if (C9CallTypes.Intercom.ActivityRecord.IntercomActivityRecordService.LocalAnswered.Contains(startRecord.CrEvent))
            {
                startRecord.CrEvent = "Answered";
            }

            var list = new List<IntercomActivityRecord>()
            {
                CreateActivityRecord(startRecord, stopRecord, farEndUsers, buttonName, ucId)
            };

            callRecord.ActivityRecords = list;

            Upload(callRecord, queueItem.FileBytes);
            processedCallRecord = callRecord;
            return true;
        }

        /// <summary>
        /// Both records must be non-null. Duration is the stop's TsNow minus the start's, so
        /// 1,010,000 minus 1,000,000 gives 10,000. ConnectionId, StartAction, StartTime and Ts come
        /// from the first record, the stop fields from nextRecord, and GroupName is fixed to N/A.
        /// </summary>
        public IntercomActivityRecord CreateActivityRecord(UniversalActivityRecord record, UniversalActivityRecord nextRecord, List<FarEndUserInformation> farEndUsers, string buttonName, string ucId)
        {
            return new IntercomActivityRecord
            {
                ConnectionId = record.ConnectionId,
                UcId = ucId,
                ButtonName = buttonName,
                GroupName = "N/A",
                StartAction = record.CrEvent,
                StopAction = nextRecord.CrEvent,
                StartTime = record.TsNow,
                StopTime = nextRecord.TsNow,
                Duration = nextRecord.TsNow - record.TsNow,
                FarEndUsers = farEndUsers,
                Ts = record.Ts
            };
        }

        /// <summary>
        /// Returns an empty list when EnableEnhancedMetadata is 0. Otherwise it deserializes the
        /// JSON with Json.NET and overwrites each user's GroupName with N/A and GroupId with 0.
        /// </summary>
        private List<FarEndUserInformation> GetFarEndusers(string farEndUsersJson)
        {
            if (UserPreferenceCacheService.CallAnalytics.EnableEnhancedMetadata == 0)
            {
                return new List<FarEndUserInformation>();
            }

            var farEndUsers = JsonConvert.DeserializeObject<List<FarEndUserInformation>>(farEndUsersJson);

            foreach (var farEndUser in farEndUsers)
            {
                farEndUser.GroupName = "N/A";
                farEndUser.GroupId = 0;
            }

            return farEndUsers;
        }

        /// <summary>
        /// Returns null without uploading when the file is gone or its name does not start with icm
        /// in any case. Otherwise it builds a RingDownCallRecord on the selected profile's default
        /// intercom device, with one N/A activity record spanning MediaDurationMilliseconds from
        /// the file's creation time, and uploads it.
        /// </summary>
        private CallRecordBase ProcessOrphan(RecordingFileQueueItem queueItem, string fileNameWithoutExtension, byte[] fileBytes)
        {
            CallRecordBase callRecord = null;

            if (!queueItem.FileExists())
            {
                _logService.Error($"ProcessOrphan error='Processing an orphan record for a file that does not exist' filename={queueItem.Path}");
                return null;
            }

            var fileCreationTimeUTC = queueItem.FileCreationTimeUtc;

            // A creation time in year 1601 is logged and replaced with local now minus 15 minutes.
            if (fileCreationTimeUTC.Year == 1601)
            {
                _logService.Error($"ProcessOrphan error='CreationDate is invalid' filename={queueItem.Path} createionTimeUtc={fileCreationTimeUTC:u}");
                // set it to now minus OrphanMinutesDelay
                fileCreationTimeUTC = DateTime.Now.AddMinutes(-OrphanMinutesDelay);
            }

            // Whole milliseconds from the Unix epoch: 2.5 seconds after it gives 2500, and the
            // cast drops any fraction.
            var ts = (long) (fileCreationTimeUTC - new DateTime(1970, 1, 1)).TotalMilliseconds;

            // Both sides are lowered, so ICM7, Icm7 and icm7 all take this branch.
            if (fileNameWithoutExtension.ToLower().StartsWith("iCM".ToLower()))
            {
                callRecord = CreateCallRecord<RingDownCallRecord>(queueItem, fileBytes,
                    AudioProfileStore.SelectedAudioProfile.DefaultIntercomDevice, ts);

                callRecord.ActivityRecords = new[]
                {
                    new IntercomActivityRecord
                    {
                        // Each orphan gets a new GUID in N format (32 hex digits without hyphens),
                        // so two orphans never share a UcId; StopTime is ts plus the media
                        // duration.
                        UcId = Guid.NewGuid().ToString("N"),
                        ConnectionId = "N/A",
                        Duration = queueItem.MediaDurationMilliseconds,
                        GroupName = "N/A",
                        ButtonName = "N/A",
                        StartTime = ts,
                        StopTime = ts + queueItem.MediaDurationMilliseconds,
                        StartAction = "N/A",
                        StopAction = "N/A",
                        FarEndUsers = new []
                        {
                            new FarEndUserInformation
                            {
                                // GroupId is -1 here, whereas GetFarEndusers sets 0 on
                                // deserialized users.
                                FirmName = "N/A",
                                GroupId = -1,
                                GroupName = "N/A",
                                Name = "N/A"
                            }
                        }
                    }
                };

                Upload(callRecord, fileBytes);
            }

            // This stays null for names without the icm prefix, and Process still reports true for
            // such a file.
            return callRecord;
        }
    }
}
