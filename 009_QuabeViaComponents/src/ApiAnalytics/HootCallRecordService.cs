/*
 * Turns a queued shout-down recording file into a ShoutDownCallRecord and uploads it. Process
 * chooses between two paths. When no universal activity records match the file, it waits out a
 * delay and then builds a placeholder record through ProcessOrphan. Otherwise ProcessHoot folds
 * the ShoutDown-typed records into one span per UcId and Ts pair. Both paths build the record with
 * CreateCallRecord, send it with Upload, and hand it back through the out parameter.
 */
using Newtonsoft.Json;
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
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using C9Logging.Contracts;

namespace QuabeVia.Components.ApiAnalytics
{
    public class HootCallRecordService : CallRecordService
    {
        protected override CallRecordType CallRecordType => CallRecordType.ShoutDown;
        /// <summary>
        /// Minutes an unmatched file must wait after its last write before it is handled as an
        /// orphan.
        /// </summary>
        private const int OrphanMinutesDelay = 10;

        public HootCallRecordService(ILogService logService,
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
            IAudioProfileStore audioProfileStore)
            : base(logService, dbActivityRecordService, databaseQueueManager, userPreferenceCacheService, callRecordUploadRetryService, userInfoCacheService, eventAggregator, callRecordHttpClient, applicationSettingsCacheService, callRecordNotificationService, ioService, recordingLocationService, invitationService, audioProfileStore)
        { }
        
        public override bool Process(RecordingFileQueueItem queueItem, List<UniversalActivityRecord> fileRecords, out CallRecordBase processedCallRecord)
        {
            // Cleared first so that every early return leaves the out value null.
            processedCallRecord = null;

            var fileName = Path.GetFileNameWithoutExtension(queueItem.Path);

            //processed orphans
            if (!fileRecords.Any()) //No entries found in the Universal Activity Records for the given file
            {
                // The check compares against local DateTime.Now. For example, a last write at
                // 10:00 does not qualify as an orphan before 10:10.
                var isReadyToBeOrphaned = queueItem.LastFileWriteTime + TimeSpan.FromMinutes(OrphanMinutesDelay) <= DateTime.Now;
                
                //only process orphans that are beyond the delay timeout
                if (!isReadyToBeOrphaned)
                {
                    // Returning false with a null record means nothing was produced for this file
                    // on this pass.
                    return false;
                }

                // Returns true even when ProcessOrphan gives null, which happens when the file is
                // missing or its name does not start with hoot.
                processedCallRecord = ProcessOrphan(queueItem, fileName, queueItem.FileBytes);
                return true;
            }

            //processed hoots
            var ucIdRecords = fileRecords.Where(uar => uar.File != null && uar.File.StartsWith(fileName)).ToList();
            // The span entries are the ShoutDown-typed records. The parent comes from ucIdRecords,
            // the entries whose File starts with this file's name, and it supplies the record's
            // Iface and base timestamp.
            var groupedUarRecords = fileRecords.Where(ua => ua.CrType == CallRecordType.ShoutDown.ToString()).ToList();

            if (groupedUarRecords.Any())
            {
               // The first matching parent is used, and its TsNow becomes the zero point for each
               // span's Offset.
               processedCallRecord = ProcessHoot(queueItem, ucIdRecords.First(), groupedUarRecords, queueItem.FileBytes);
            }

            // False when there are no ShoutDown-typed entries, since no record was built.
            return processedCallRecord != null;
        }

        private CallRecordBase ProcessHoot(RecordingFileQueueItem queueItem, UniversalActivityRecord parentAr,  List<UniversalActivityRecord> uars, byte[] fileBytes)
        {
            uars = uars.OrderBy(x => x.TsNow).ToList();

            var shoutDownCallRecord = CreateCallRecord<ShoutDownCallRecord>(queueItem, fileBytes, parentAr.Iface, parentAr.TsNow);

            // Holds one span per (UcId, Ts) key. A key is added only when its group yields a span,
            // so a skipped group is re-examined, and skipped again, for each of its entries.
            var hootActivityRecords = new Dictionary<Tuple<string, string>, HootActivityRecord>();

            foreach (var dbAr in uars)
            {
                #region Iterate over the Universal Activity Records and Add FarEnd Users if needed

                var id = new Tuple<string, string>(dbAr.UcId, dbAr.Ts);

                //check to see if we need to update the current hootAR instead of adding a new one
                if (hootActivityRecords.ContainsKey(id))
                {

                    var hootActivityRecord = hootActivityRecords[id];
                    // Far-end users are merged by Name. An entry whose Name already exists in the
                    // span is dropped, so the first occurrence wins.
                    var newFarEndUsers = hootActivityRecord.FarEndUsers.ToList();

                    foreach (var fae in GetFarEndusers(dbAr.FarEndUsers))
                    {
                        if (!newFarEndUsers.Exists(x => x.Name == fae.Name))
                        {
                            newFarEndUsers.Add(fae);
                        }
                    }

                    hootActivityRecord.FarEndUsers = newFarEndUsers;
                }
                else
                {
                    // we now have the matching Universal Activity Record 
                    var uarsGroup = uars.Where(x => x.UcId == dbAr.UcId && x.Ts == dbAr.Ts).ToList();

                    // Grab any PTT records
                    var uarPtt = uarsGroup.FirstOrDefault(x => x.Cr == "ptt");
                    // Grab any Hoot start records
                    var uarHootStart = uarsGroup.FirstOrDefault(x => x.CrEvent == "0");

                    // A group forms a span only if it has a ptt entry, since the span is built
                    // from it. Groups without one are skipped.
                    if (uarPtt != null || uarHootStart != null)
                    {
                        if (uarPtt == null) continue;
                        if (uarPtt != null)
                        {
                            // Covers both a ptt with no hoot-start entry and a ptt entry that is
                            // itself the CrEvent 0 record (same Id). In either case a stop point
                            // is synthesized.
                            if (uarHootStart == null || uarPtt.Id == uarHootStart.Id)
                            {
                                //if there is no hoot start and only a ptt then create a new ar that is a hoot start instead and offset it by the bytes
                                uarHootStart = uarPtt.Clone() as UniversalActivityRecord;
                                if (uarHootStart == null) continue;
                                // Only the clone is changed, so uarPtt keeps its values for
                                // StartTime and the other span fields below.
                                uarHootStart.CrEvent = "0";
                                uarHootStart.Cr = "Unspecified";
                                // Worked example: a ptt TsNow of 4000 and a 7300-byte file give
                                // 4000 + 7300 / 3.65 = 6000 as the stop time, so the span lasts
                                // 2000.
                                uarHootStart.TsNow = uarHootStart.TsNow + Convert.ToInt64((decimal) fileBytes.Length / 3.65m);
                            }
                        }

                        // Create the Hoot record that we will add to the Hoot Duration records
                        var hootRecord = new HootActivityRecord
                        {
                            UcId = uarPtt.UcId,
                            ButtonName = uarPtt.ButtonName,
                            ConnectionId = uarPtt.ConnectionId,
                            GroupId = uarPtt.GroupId,
                            TsNow = uarPtt.TsNow,
                            Ts = uarPtt.Ts,
                            GroupName = GetGroupName(uarPtt.GroupId),
                            StartTime = uarPtt.TsNow,
                            StopTime = uarHootStart.TsNow,
                            Duration = uarHootStart.TsNow - uarPtt.TsNow,
                            Offset = uarPtt.TsNow - parentAr.TsNow,
                            FarEndUsers = GetFarEndusers(uarPtt.FarEndUsers)
                        };

                        // Example: parent TsNow 1000, ptt 4000 and hoot start 9000 give StartTime
                        // 4000, StopTime 9000, Duration 5000 and Offset 3000.
                        hootActivityRecords.Add(id, hootRecord);
                    }
                }

                #endregion
            }

            // Spans are ordered by the ptt TsNow. If no group yields a span, the record is still
            // uploaded and returned with an empty activity list.
            shoutDownCallRecord.ActivityRecords = hootActivityRecords.Values.OrderBy(x => x.TsNow);

            Upload(shoutDownCallRecord, fileBytes);

            return shoutDownCallRecord;
        }

        private CallRecordBase ProcessOrphan(RecordingFileQueueItem queueItem, string fileNameWithoutExtension, byte[] fileBytes)
        {
            CallRecordBase callRecord = null;

            // Without the file there is nothing to describe, so the error is logged and null is
            // returned.
            if (!queueItem.FileExists())
            {
                _logService.Error($"ProcessOrphan error='Processing an orphan record for a file that does not exist' filename={queueItem.Path}");
                return null;
            }

            var creationDate = queueItem.FileCreationTimeUtc;

            // A creation time in year 1601 is treated as unusable, and the time falls back to ten
            // minutes before now.
            if (creationDate.Year == 1601)
            {
                _logService.Error($"ProcessOrphan error='CreationDate is invalid' filename={queueItem.Path} createionTimeUtc={creationDate:u}");
                creationDate = DateTime.Now.AddMinutes(-10);
            }

            // Milliseconds since 1970-01-01. For example, a creation time of 1970-01-01 00:00:01
            // gives 1000.
            var time = (long)(creationDate - new DateTime(1970, 1, 1)).TotalMilliseconds;

            // Only files whose name starts with hoot, in any case, get a record. Other files
            // return null and nothing is uploaded.
            if (fileNameWithoutExtension.ToLower().StartsWith("hoot"))
            {
                // The device comes from the selected audio profile, since no activity record is
                // available to name one.
                callRecord = CreateCallRecord<ShoutDownCallRecord>(queueItem, fileBytes, AudioProfileStore.SelectedAudioProfile.DefaultShoutDownDevice, time);

                // The single span covers the whole media length from the creation time. For
                // example, time 5000 with 3000 ms of media gives StopTime 8000.
                callRecord.ActivityRecords = new[]
                {
                    new HootActivityRecord
                    {
                        // A fresh 32-hex-digit id without hyphens, so each orphan gets its own
                        // UcId.
                        UcId = Guid.NewGuid().ToString("N"),
                        ConnectionId = "N/A",
                        Duration = queueItem.MediaDurationMilliseconds,
                        StartTime = time,
                        StopTime = time + queueItem.MediaDurationMilliseconds,
                        GroupName = "N/A",
                        ButtonName = "N/A",
                        FarEndUsers = new FarEndUserInformation[1]
                        {
                            new FarEndUserInformation()
                            {
                                // One placeholder far-end user with GroupId -1 fills the list.
                                Name = "N/A",
                                FirmName = "N/A",
                                GroupId = -1,
                                GroupName = "N/A"
                            }
                        }
                    }
                };

                // Upload runs only on the hoot path, inside the name check.
                Upload(callRecord, fileBytes);
            }

            return callRecord;
        }
    }
}
