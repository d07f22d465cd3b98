/*
 * Matches a queued recording file to stored activity records and builds a Hoot call record from
 * them for upload. Process keeps the records whose File begins with the file's name and,
 * separately, every record of Hoot type; when no records were supplied at all, the file is handled
 * as an orphan once it has gone ten minutes without a write. ProcessHoot collapses the Hoot
 * records into one activity record per ucid/ts pair, pairing a "ptt" start with an event "0" stop
 * and merging far end users. ProcessOrphan instead builds one placeholder activity record from the
 * file's creation time and media length. Both paths call the base Upload before returning.
 */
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
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace C9CallTypes.Hoot.ActivityRecord
{
    public class HootCallRecordService : CallRecordService
    {
        /// <summary>
        /// Serves two roles: how long a file with no records must sit unwritten before it counts as
        /// an orphan, and how far back from now an unusable creation time is placed.
        /// </summary>
        private const int OrphanMinutesDelay = 10;

        protected override CallRecordType CallRecordType => CallRecordType.Hoot;

        public HootCallRecordService(ILogService logService, IDbActivityRecordService dbActivityRecordService, IDatabaseQueueManager databaseQueueManager, IUserPreferenceCacheService userPreferenceCacheService, ICallRecordUploadRetryService callRecordUploadRetryService, IUserInfoCacheService userInfoCacheService, IEventAggregator eventAggregator, ICallRecordHttpClient callRecordHttpClient, IApplicationSettingsCacheService applicationSettingsCacheService, ICallRecordNotificationService callRecordNotificationService, ISystemIOService ioService, IRecordingLocationService recordingLocationService, IInvitationService invitationService, IAudioProfileStore audioProfileStore)
            : base(logService, dbActivityRecordService, databaseQueueManager, userPreferenceCacheService, callRecordUploadRetryService, userInfoCacheService, eventAggregator, callRecordHttpClient, applicationSettingsCacheService, callRecordNotificationService, ioService, recordingLocationService, invitationService, audioProfileStore)
        {
        }

        public override bool Process(RecordingFileQueueItem queueItem, List<UniversalActivityRecord> fileRecords, out CallRecordBase processedCallRecord)
        {
            processedCallRecord = null;
            string filename = Path.GetFileNameWithoutExtension(queueItem.Path);

            if (!fileRecords.Any())
            {
                // If there are no records that match the filename, then ProcessOrphan
                if (queueItem.LastFileWriteTime + TimeSpan.FromMinutes(OrphanMinutesDelay) > DateTime.Now)
                {
                    return false;
                }
                // Process reports true here even when ProcessOrphan returns null, which happens
                // for a missing file or a name not starting with "hoot".
                processedCallRecord = ProcessOrphan(queueItem, filename, queueItem.FileBytes);
                return true;
            }
            // The name has no extension, so "hoot_1" matches a record whose File is "hoot_1.wav".
            var filedRecords = fileRecords
                .Where(uar => uar.File != null && uar.File.StartsWith(filename))
                .ToList();

            // Only records of Hoot type build activity records. If there are none, or none carries
            // this file's name, nothing is uploaded and Process returns false.
            var allCallRecords = fileRecords
                .Where(ua => ua.CrType == CallRecordType.Hoot.ToString())
                .ToList();

            // allCallRecords is not narrowed by file name, so every Hoot record passed in feeds
            // ProcessHoot, while the first name match supplies only the interface and base
            // timestamp.
            if (allCallRecords.Any() && filedRecords.Any())
            {
                processedCallRecord = ProcessHoot(queueItem, filedRecords.First(), allCallRecords, queueItem.FileBytes);
            }

            return processedCallRecord != null;
        }

        private CallRecordBase ProcessHoot(RecordingFileQueueItem queueItem, UniversalActivityRecord parentAr, List<UniversalActivityRecord> uars, byte[] fileBytes)
        {
            // Sorting by TsNow makes the FirstOrDefault searches below pick the earliest start and
            // stop for each pair.
            uars = uars.OrderBy(x => x.TsNow).ToList();
            var callRecord = CreateCallRecord<HootCallRecord>(queueItem, fileBytes, parentAr.Iface, parentAr.TsNow);
            var activityRecords = new Dictionary<Tuple<string, string>, HootActivityRecord>();
            foreach (var dbAr in uars)
            {
                // Records sharing UcId and Ts describe the same activity, so this pair is the
                // dictionary key.
                var tuple = new Tuple<string, string>(dbAr.UcId, dbAr.Ts);
                if (activityRecords.ContainsKey(tuple))
                {
                    // A record with this ucid/ts was already processed - merge its far end users
                    var dbActivityRecord = activityRecords[tuple];
                    var farEndUsers = dbActivityRecord.FarEndUsers.ToList();
                    foreach (var fae in GetFarEndusers(dbAr.FarEndUsers))
                    {
                        // Users are deduplicated by Name alone; a user already present keeps its
                        // first entry.
                        if (!farEndUsers.Exists(x => x.Name == fae.Name))
                        {
                            farEndUsers.Add(fae);
                        }
                    }
                    dbActivityRecord.FarEndUsers = farEndUsers;
                }
                else
                {
                    // Find the startUar and stopUar - use the first time we encountered a startUar with the ucid/ts
                    var matchingUcidTs = uars.Where(x => x.UcId == dbAr.UcId && x.Ts == dbAr.Ts).ToList();
                    var startUar = matchingUcidTs.FirstOrDefault(x => x.Cr == "ptt");
                    var stopUar = matchingUcidTs.FirstOrDefault(x => x.CrEvent == "0");
                    // A pair with neither a start nor a stop adds nothing and no key, so its later
                    // records repeat this search with the same empty result.
                    if (startUar != null || stopUar != null)
                    {
                        if (startUar != null)
                        {
                            // When no stop exists, or one record is both the "ptt" and the event
                            // "0", a stop is made from a copy so the start record itself stays
                            // unchanged.
                            if (stopUar == null || startUar.Id == stopUar.Id)
                            {
                                // No separate stop record - clone the ptt and turn it into the stop record
                                stopUar = startUar.Clone() as UniversalActivityRecord;
                                if (stopUar == null)
                                {
                                    // If the clone is not a UniversalActivityRecord, this pair is
                                    // skipped for now and may be retried by its next record.
                                    continue;
                                }
                                stopUar.CrEvent = "0";
                                stopUar.Cr = "Unspecified";
                                // The stop time is the start plus the byte count divided by 3.65;
                                // for 365000 bytes, 100000 is added to TsNow.
                                stopUar.TsNow = stopUar.TsNow + Convert.ToInt64(fileBytes.Length / 3.65m);
                            }
                        }
                        // A pair with only a stop record produces no activity record.
                        if (startUar != null)
                        {
                            var activityRecord = new HootActivityRecord
                            {
                                UcId = startUar.UcId,
                                ButtonName = startUar.ButtonName,
                                ConnectionId = startUar.ConnectionId,
                                GroupId = startUar.GroupId,
                                TsNow = startUar.TsNow,
                                Ts = startUar.Ts,
                                GroupName = GetGroupName(startUar.GroupId),
                                StartTime = startUar.TsNow,
                                StopTime = stopUar.TsNow,
                                Duration = stopUar.TsNow - startUar.TsNow,
                                Offset = startUar.TsNow - parentAr.TsNow,
                                FarEndUsers = GetFarEndusers(startUar.FarEndUsers)
                            };
                            activityRecords.Add(tuple, activityRecord);
                        }
                    }
                }
            }
            // The dictionary holds one record per pair, ordered here by start time.
            callRecord.ActivityRecords = activityRecords.Values.OrderBy(x => x.TsNow);
            Upload(callRecord, fileBytes);
            return callRecord;
        }

        private CallRecordBase ProcessOrphan(RecordingFileQueueItem queueItem, string fileNameWithoutExtension, byte[] fileBytes)
        {
            CallRecordBase callRecord = null;
            // With no file on disk no record is built and nothing is uploaded.
            if (!queueItem.FileExists())
            {
                _logService.Error($"ProcessOrphan error='Processing an orphan record for a file that does not exist' filename={queueItem.Path}");
                return null;
            }
            var createdTimeUTC = queueItem.FileCreationTimeUtc;
            // Year 1601 is what a zero Windows file time converts to, so such a creation time
            // carries no information.
            if (createdTimeUTC.Year == 1601)
            {
                _logService.Error($"ProcessOrphan error='CreationDate is invalid' filename={queueItem.Path} createionTimeUtc={createdTimeUTC:u}");
                createdTimeUTC = DateTime.Now.AddMinutes(-OrphanMinutesDelay);
            }
            // Converts the creation time to milliseconds since 1970-01-01, the form used for
            // StartTime and StopTime below.
            var createdTimeTS = (long)(createdTimeUTC - new DateTime(1970, 1, 1)).TotalMilliseconds;
            // The prefix test ignores case; any other name returns null without uploading.
            if (fileNameWithoutExtension.ToLower().StartsWith("hoot"))
            {
                // With no stored record to name an interface, the device comes from the selected
                // audio profile's default.
                callRecord = CreateCallRecord<HootCallRecord>(queueItem, fileBytes, (long)AudioProfileStore.SelectedAudioProfile.DefaultShoutDownDevice, createdTimeTS);
                callRecord.ActivityRecords = new[]
                {
                    new HootActivityRecord
                    {
                        // A fresh GUID in "N" format (32 hex digits, no hyphens) gives each orphan
                        // its own ucid.
                        UcId = Guid.NewGuid().ToString("N"),
                        ConnectionId = "N/A",
                        Duration = queueItem.MediaDurationMilliseconds,
                        StartTime = createdTimeTS,
                        StopTime = createdTimeTS + queueItem.MediaDurationMilliseconds,
                        GroupName = "N/A",
                        ButtonName = "N/A",
                        FarEndUsers = new[]
                        {
                            new FarEndUserInformation
                            {
                                // Every field is a placeholder because no stored data describes
                                // the far end.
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
            // Null unless the name began with "hoot".
            return callRecord;
        }
    }
}
