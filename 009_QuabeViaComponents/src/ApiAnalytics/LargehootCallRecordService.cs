/*
 * Turns a queued large hoot recording file into a shout-down call record and uploads it. Process
 * is the entry point. When activity records exist for the file, it hands them to ProcessLargeHoot,
 * which builds one activity per (UcId, Ts) pair with start, stop, offset and merged far-end users.
 * When no records exist, Process waits until the file has gone unwritten for OrphanMinutesDelay
 * minutes, and then ProcessOrphan builds a single activity with fixed "N/A" fields from the file's
 * creation time and media duration. Both paths build the record through the base class's
 * CreateCallRecord and send it through Upload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuabeVia.Components.RequestInvitation;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Models;
using Prism.Events;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ApiAnalytics
{
    public class LargehootCallRecordService : CallRecordService
    {
        /// <summary>
        /// Minutes a file must stay unwritten before it is handled as an orphan; also used to
        /// back-date an orphan whose creation time is unusable.
        /// </summary>
        private const int OrphanMinutesDelay = 10;

        protected override CallRecordType CallRecordType => CallRecordType.Largehoot;

        public LargehootCallRecordService(ILogService logService, IDbActivityRecordService dbActivityRecordService, IDatabaseQueueManager databaseQueueManager, IUserPreferenceCacheService userPreferenceCacheService, ICallRecordUploadRetryService callRecordUploadRetryService, IUserInfoCacheService userInfoCacheService, IEventAggregator eventAggregator, ICallRecordHttpClient callRecordHttpClient, IApplicationSettingsCacheService applicationSettingsCacheService, ICallRecordNotificationService callRecordNotificationService, ISystemIOService ioService, IRecordingLocationService recordingLocationService, IInvitationService invitationService, IAudioProfileStore audioProfileStore) : base(logService, dbActivityRecordService, databaseQueueManager, userPreferenceCacheService, callRecordUploadRetryService, userInfoCacheService, eventAggregator, callRecordHttpClient, applicationSettingsCacheService, callRecordNotificationService, ioService, recordingLocationService, invitationService, audioProfileStore)
        {
        }

        /// <summary>
        /// Returns false to leave the item for a later pass. Returns true when an orphan was
        /// handled, even if ProcessOrphan produced null because the file is missing or its name
        /// does not start with "hoot".
        /// </summary>
        public override bool Process(RecordingFileQueueItem queueItem, List<UniversalActivityRecord> fileRecords, out CallRecordBase processedCallRecord)
        {
            processedCallRecord = null;
            var filenameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(queueItem.Path);
           
            if (!fileRecords.Any()) // No activity records were reported for this file
            {
                // Example: a file last written at 10:00 and checked at 10:07 gives 10:10, which is
                // still in the future, so the file is skipped for now.
                if (queueItem.LastFileWriteTime + TimeSpan.FromMinutes(OrphanMinutesDelay) > DateTime.Now) return false; // File has an age of less than 10 minutes...
                processedCallRecord = ProcessOrphan(queueItem, filenameWithoutExtension, queueItem.FileBytes);
                return true;
            }
            // Records match by name prefix, so a File value that extends the base name, for
            // example by adding an extension, still matches.
            var uarsWithId = fileRecords.Where(uar => uar.File != null && uar.File.StartsWith(filenameWithoutExtension)).ToList(); // Get all activity records that belong on this file
            // Selects by call record type across all records passed in, independently of the name
            // match above.
            var uarsLargehoot = fileRecords.Where(ua => ua.CrType == CallRecordType.Largehoot.ToString()).ToList(); // Get all large hoot records within the file

            if (uarsLargehoot.Any() && uarsWithId.Any())
            {
                // Large hoot records are only processed when at least one record carries this
                // file's name.
                processedCallRecord = ProcessLargeHoot(queueItem, uarsWithId.First(), uarsLargehoot, queueItem.FileBytes);
            }
            // Null when no record matched the file name or none was a large hoot record, so the
            // item counts as not processed.
            return processedCallRecord != null;
        }

        private CallRecordBase ProcessLargeHoot(RecordingFileQueueItem queueItem, UniversalActivityRecord parentAr, List<UniversalActivityRecord> uars, byte[] fileBytes)
        {
            uars = uars.OrderBy(x => x.TsNow).ToList();// Sequence could be mixed up, lets get back to chrono sequence...

            // The call record takes its interface and base timestamp from the first record that
            // matches the file name; each activity's Offset is measured from that same TsNow.
            var shoutDownCallRecord = CreateCallRecord<ShoutDownCallRecord>(queueItem, fileBytes, parentAr.Iface, parentAr.TsNow);
            var activityRecords = new Dictionary<Tuple<string, string>, LargeHootActivityRecord>();// UcId + TS

            // The first record seen for a key builds the activity from its whole group; later
            // records with that key only add far-end users.
            foreach (var dbAr in uars)
            {
                var key = new Tuple<string, string>(dbAr.UcId, dbAr.Ts); // Compose key from Uc + Ts

                if (activityRecords.ContainsKey(key)) // Activity is found in the dictionairy..
                {
                    var activityRecord = activityRecords[key];

                    var activityRecordFarEndUsers = activityRecord.FarEndUsers.ToList();
                    foreach (var fae in GetFarEndusers(dbAr.FarEndUsers))
                    {
                        // Far-end users are deduplicated by Name: an existing entry is kept, and a
                        // later user with the same name is dropped.
                        if (!activityRecordFarEndUsers.Exists(x => x.Name == fae.Name)) activityRecordFarEndUsers.Add(fae);
                    }
                    activityRecord.FarEndUsers = activityRecordFarEndUsers;
                    continue;
                }

                var results = uars.Where(x => x.UcId == dbAr.UcId && x.Ts == dbAr.Ts).ToList();
                var ptt = results.FirstOrDefault(x => x.Cr == "ptt");
                var releasePtt = results.FirstOrDefault(x => x.CrEvent == "0");

                // Without a ptt record no entry is added, so later records with the same key
                // repeat this search and are skipped in the same way.
                if (ptt == null) continue;

                if (ptt != null)
                {
                    // A missing release, or a release that is the ptt record itself, is replaced
                    // by a clone of the ptt, so a stop time always exists.
                    if (releasePtt == null || ptt.Id == releasePtt.Id)
                    {
                        releasePtt = ptt.Clone() as UniversalActivityRecord;
                        if (releasePtt == null) continue;
                        releasePtt.CrEvent = "0";
                        releasePtt.Cr = "Unspecified";
                        // The stop time is placed after the start by the file length divided by
                        // 3.65, rounded to a whole number; for example, a 36,500-byte file adds
                        // 10,000.
                        releasePtt.TsNow = releasePtt.TsNow + Convert.ToInt64(fileBytes.Length / 3.65m);
                    }
                }

                var largeHootActivityRecord = new LargeHootActivityRecord
                {
                    UcId = ptt.UcId,
                    ButtonName = ptt.ButtonName,
                    ConnectionId = ptt.ConnectionId,
                    GroupId = ptt.GroupId,
                    TsNow = ptt.TsNow,
                    Ts = ptt.Ts,
                    GroupName = GetGroupName(ptt.GroupId),
                    StartTime = ptt.TsNow,
                    StopTime = releasePtt.TsNow,
                    Duration = releasePtt.TsNow - ptt.TsNow,
                    Offset = ptt.TsNow - parentAr.TsNow,
                    FarEndUsers = GetFarEndusers(ptt.FarEndUsers)
                };
                activityRecords.Add(key, largeHootActivityRecord);
            }

            // Sorted by TsNow so the uploaded record lists activities in start order, whatever
            // order the dictionary holds them in.
            shoutDownCallRecord.ActivityRecords = activityRecords.Values.OrderBy(x => x.TsNow);
            Upload(shoutDownCallRecord, fileBytes);
            return shoutDownCallRecord;
        }

        /// <summary>
        /// Builds a call record for a recording file for which no activity records were reported; the timing is reconstructed from the file's creation time and media duration.
        /// </summary>
        private CallRecordBase ProcessOrphan(RecordingFileQueueItem queueItem, string fileNameWithoutExtension, byte[] fileBytes)
        {
            CallRecordBase processedCallRecord = null;
            if (!queueItem.FileExists())
            {
                _logService.Error($"ProcessOrphan error='Processing an orphan record for a file that does not exist' filename={queueItem.Path}");
                return null;
            }

            var creationTimeUtc = queueItem.FileCreationTimeUtc;

            // Year 1601 is the zero value of a Windows file time, so no usable creation time
            // exists; the fallback is the local time now minus OrphanMinutesDelay.
            if (creationTimeUtc.Year == 1601)
            {
                _logService.Error(string.Format("ProcessOrphan error='CreationDate is invalid' filename={0} createionTimeUtc={1:u}", queueItem.Path, creationTimeUtc));
                creationTimeUtc = DateTime.Now.AddMinutes(-OrphanMinutesDelay);
            }

            // Milliseconds since the Unix epoch; for example, one second after the epoch gives
            // 1000.
            var timestamp = (long)(creationTimeUtc - new DateTime(1970, 1, 1)).TotalMilliseconds;
            // Only files whose name starts with "hoot", in any letter case, get a record; any
            // other orphan returns null and nothing is uploaded.
            if (fileNameWithoutExtension.ToLower().StartsWith("hoot"))
            {
                processedCallRecord = CreateCallRecord<ShoutDownCallRecord>(queueItem, fileBytes, AudioProfileStore.SelectedAudioProfile.DefaultShoutDownDevice, timestamp);
                processedCallRecord.ActivityRecords = new[]
                {
                    new LargeHootActivityRecord
                    {
                        // Each orphan gets a new UcId, formatted as 32 hex digits without hyphens.
                        UcId = Guid.NewGuid().ToString("N"),
                        ConnectionId = "N/A",
                        Duration = queueItem.MediaDurationMilliseconds,
                        StartTime = timestamp,
                        StopTime = timestamp + queueItem.MediaDurationMilliseconds,
                        GroupName = "N/A",
                        ButtonName = "N/A",
                        FarEndUsers = new[]
                        {
                            new FarEndUserInformation
                            {
                                Name = "N/A",
                                FirmName = "N/A",
                                GroupId = -1,
                                GroupName = "N/A"
                            }
                        }
                    }
                };
                Upload(processedCallRecord, fileBytes);
            }
            return processedCallRecord;
        }
    }
}
