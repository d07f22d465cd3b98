/*
 * Turns a recorded audio file and the activity rows logged for it into a shout-down or ring-down
 * call record, then uploads it. Process picks the path. A file with no rows becomes an orphan
 * record once it has sat idle long enough. Ring-down rows alone go to ProcessRingDown, no
 * ring-down rows go to ProcessShoutDown, and a mix runs both and merges them. The helpers pair
 * start and stop rows into one activity per UcId and Ts, invent a stop from the file size when
 * none was logged, and call Upload on each record they build.
 */
using C9CloudHub.Contracts;
using C9Logging.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Models;
using QuabeVia.Components.RequestInvitation;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuabeVia.Components.ApiAnalytics
{
    public class ShoutRingDownCallRecordService : CallRecordService
    {
        /// <summary>
        /// Used twice: how long after the last write a file with no rows must wait before becoming
        /// an orphan, and how far back ProcessOrphan sets a fallback creation time.
        /// </summary>
        private const int OrphanMinutesDelay = 10;

        protected override CallRecordType CallRecordType { get { return CallRecordType.ShoutDown; } }

        public ShoutRingDownCallRecordService(ILogService logService, IDbActivityRecordService dbActivityRecordService, IDatabaseQueueManager databaseQueueManager,
            IUserPreferenceCacheService userPreferenceCacheService, ICallRecordUploadRetryService callRecordUploadRetryService, IUserInfoCacheService userInfoCacheService, IEventAggregator eventAggregator,
            ICallRecordHttpClient callRecordHttpClient, IApplicationSettingsCacheService applicationSettingsCacheService, ICallRecordNotificationService callRecordNotificationService,
            ISystemIOService ioService, IRecordingLocationService recordingLocationService, IInvitationService invitationService, IAudioProfileStore audioProfileStore)
                : base(logService, dbActivityRecordService, databaseQueueManager, userPreferenceCacheService, callRecordUploadRetryService, userInfoCacheService, eventAggregator, callRecordHttpClient,
                applicationSettingsCacheService, callRecordNotificationService, ioService, recordingLocationService, invitationService, audioProfileStore)
        { }

        /// <summary>
        /// Returns false with a null record only when the file has no rows and was written within
        /// the delay, so it can be retried later. The orphan and single-kind paths return true
        /// whatever the helper gives back; only the mixed path ties the result to a non-null
        /// record.
        /// </summary>
        public override bool Process(RecordingFileQueueItem item, List<UniversalActivityRecord> fileRecords, out CallRecordBase processedCallRecord)
        {
            processedCallRecord = null;
            var filename = Path.GetFileNameWithoutExtension(item.Path);
            if (!fileRecords.Any())
            {
                // Example: a last write at 12:00 gives a cutoff of 12:10; at 12:05 the file waits,
                // and at 12:11 it becomes an orphan.
                if ((item.LastFileWriteTime + TimeSpan.FromMinutes(OrphanMinutesDelay)) > DateTime.Now)
                    return false;

                processedCallRecord = ProcessOrphan(item, filename, item.FileBytes);
                return true;
            }

            // uar handler
            var uars = fileRecords.Where(uar => uar.File != null && uar.File.StartsWith(filename)).ToList();

            // Ring-down rows mark a ring-down call and are only tested for presence; shout-down
            // rows are the audio streams.
            var parents = fileRecords.Where(ua => ua.CrType == CallRecordType.Ringdown.ToString()).GroupBy(ua => ua.UcId).ToList();
            var audioStreamUARs = fileRecords.Where(ua => ua.CrType == CallRecordType.ShoutDown.ToString()).ToList();

            // If we have RD parents and no audio streams, its a RD only, one call or more.
            if (parents.Any() && !audioStreamUARs.Any() && parents.FirstOrDefault() != null)
            {
                // The full file list is passed here, not the grouped parents. ProcessRingDown then
                // builds one activity record per (UcId, Ts), so repeat rows of the same call add
                // none and only give their far-end users.
                processedCallRecord = ProcessRingDown(item, uars, item.FileBytes);
                return true;
            }

            // No parents, must be a shout audio only.
            if (!parents.Any())
            {
                // Argument order matters: the shout-down rows become the helper's uars and the
                // filename-matched rows become its parentRecords, whose first entry anchors Iface,
                // start time and offsets.
                processedCallRecord = ProcessShoutDown(item, audioStreamUARs, uars, item.FileBytes);
                return true;
            }

            // There is a chance we have audiostreams and a parent record, in which case we need to handle both.
            var rdRecord = ProcessRingDown(item, uars, item.FileBytes);
            // Each helper uploads its own record before returning, so both records are uploaded
            // here; the merge below only shapes the record handed back.
            var sdRecord = ProcessShoutDown(item, audioStreamUARs, uars, item.FileBytes);

            // The record whose call started earlier keeps its header and gets the other's
            // activities after its own. For example, a shout start of 500 and a ring start of 800
            // return the shout record with shout activities first, then ring activities.
            if (rdRecord != null && sdRecord != null)
            {
                // two calls, concat and send the earlier of the two as a done deal.
                if (sdRecord.TimeStampForCallStart < rdRecord.TimeStampForCallStart)
                {
                    processedCallRecord = sdRecord;
                    processedCallRecord.ActivityRecords = sdRecord.ActivityRecords.Concat(rdRecord.ActivityRecords);
                }
                else
                {
                    processedCallRecord = rdRecord;
                    processedCallRecord.ActivityRecords = rdRecord.ActivityRecords.Concat(sdRecord.ActivityRecords);
                }
            }
            else
            {
                processedCallRecord = sdRecord ?? rdRecord;
            }

            return processedCallRecord != null;
        }

        /// <summary>
        /// Builds one ShoutDownActivityRecord per (UcId, Ts) key. parentRecords must not be empty,
        /// since First throws on an empty list; its first row supplies Iface, the call start and
        /// the Offset base.
        /// </summary>
        private CallRecordBase ProcessShoutDown(RecordingFileQueueItem queueItem, List<UniversalActivityRecord> uars, List<UniversalActivityRecord> parentRecords, Byte[] fileBytes)
        {
            // UARS may come out of order so we need them in chronological order for the ShoutDown shout.
            uars = uars.OrderBy(x => x.TsNow).ToList();
            var parentRecord = parentRecords.First();
            var shoutDown = CreateCallRecord<ShoutDownCallRecord>(queueItem, fileBytes, parentRecord.Iface, parentRecord.TsNow);
            // Because the rows were sorted, the earliest row of a key creates its activity. Later
            // rows of that key only merge in far-end users not already present by Name, so [A, B]
            // plus [B, C] gives [A, B, C].
            var activityMap = new Dictionary<Tuple<string, string>, ShoutDownActivityRecord>();

            foreach (var dbAr in uars)
            {
                var uidtspair = new Tuple<string, string>(dbAr.UcId, dbAr.Ts);

                if (activityMap.ContainsKey(uidtspair))
                {
                    var existingActivity = activityMap[uidtspair];
                    var sdafes = existingActivity.FarEndUsers.ToList();
                    
                    foreach (var fae in GetFarEndusers(dbAr.FarEndUsers))
                    {
                        if (!sdafes.Exists(x => x.Name == fae.Name))
                            sdafes.Add(fae);
                    }
                    existingActivity.FarEndUsers = sdafes;
                    continue;
                }

                // Start and stop are searched across all rows of the key: the start is the first
                // row with Cr "ptt" and the stop is the first row with CrEvent "0".
                var dbUars = uars.Where(x => x.UcId == dbAr.UcId && x.Ts == dbAr.Ts).ToList();

                var pttStart = dbUars.FirstOrDefault(x => x.Cr == "ptt");
                var pttStop = dbUars.FirstOrDefault(x => x.CrEvent == "0");

                // A key without a ptt start produces no activity.
                if (pttStart == null)
                    continue;

                if (pttStart != null)
                {
                    // A stop that is missing, or that is the start row itself, is replaced by a
                    // clone of the start moved forward by file length / 3.65; a 36,500-byte file
                    // adds 10,000. If the clone is not a UniversalActivityRecord, the key is
                    // skipped.
                    if (pttStop == null || pttStart.Id == pttStop.Id) // fake a stop here.
                    {
                        pttStop = pttStart.Clone() as UniversalActivityRecord;
                        if (pttStop == null)
                            continue;
                        pttStop.CrEvent = "0";
                        pttStop.Cr = "Unspecified";
                        pttStop.TsNow += Convert.ToInt64(fileBytes.Length / (365 / 100M));
                    }

                }

                // Offset is measured from the anchor row: an anchor TsNow of 1,000 and a ptt start
                // of 4,000 give an Offset of 3,000.
                var sda = new ShoutDownActivityRecord
                {
                    UcId = pttStart.UcId,
                    ButtonName = pttStart.ButtonName,
                    ConnectionId = pttStart.ConnectionId,
                    GroupId = pttStart.GroupId,
                    TsNow = pttStart.TsNow,
                    Ts = pttStart.Ts,
                    GroupName = GetGroupName(pttStart.GroupId),
                    StartTime = pttStart.TsNow,
                    StopTime = pttStop.TsNow,
                    Duration = pttStop.TsNow - pttStart.TsNow,
                    Offset = pttStart.TsNow - parentRecord.TsNow,
                    FarEndUsers = GetFarEndusers(pttStart.FarEndUsers),
                };

                // Only keys that reach this point enter the map; a skipped key is examined, and
                // skipped, again for each later row it has.
                activityMap.Add(uidtspair, sda);
            }

            // Dictionary order is not guaranteed, so the activities are sorted by start TsNow.
            shoutDown.ActivityRecords = activityMap.Values.OrderBy(x => x.TsNow);

            Upload(shoutDown, fileBytes);
            return shoutDown;
        }

        /// <summary>
        /// Returns null when there are no parent rows, or when any row has no start. In that case
        /// the whole call is dropped, not just that row.
        /// </summary>
        private CallRecordBase ProcessRingDown(RecordingFileQueueItem queueItem, List<UniversalActivityRecord> parentRecords, Byte[] fileBytes)
        {
            var parentRecord = parentRecords.FirstOrDefault();
            if (parentRecord == null)
                return null;

            var ringdown = CreateCallRecord<RingDownCallRecord>(queueItem, fileBytes, parentRecord.Iface, parentRecord.TsNow);
            var activityRecords = new List<RingdownActivityRecord>();

            foreach (var par in parentRecords) // this will generally contain multiple records for the same call. They differ by last seen timestamp rows.
            {
                // One activity per (UcId, Ts): a repeat row of the same call only gives its far-end users.
                if (activityRecords.Any(ar => ar.UcId == par.UcId && ar.Ts == par.Ts))
                    continue;

                // there are sometimes 3 rows instead of 2 due to dropped packet or late packet stuff. we just give it stop/start from the earliest ready row here. 
                var uars = DbActivityRecordService.GetUAR(par.UcId, par.Ts).ToList();
                // Rows of this call are read from the database by UcId and Ts; start is the first
                // row with Cr "start" and end is the first with Cr "stop".
                var start = uars.FirstOrDefault(uar => string.Equals(uar.Cr, "start"));
                var end = uars.FirstOrDefault(uar => string.Equals(uar.Cr, "stop"));
                if (start == null)
                    return null;

                // A missing stop, or one that is the start row, is cloned from the start at start
                // TsNow plus file length / 3.65, and its CrEvent "Unspecified" becomes StopAction.
                // The end == null test comes first, so the Id comparison never reads a null end.
                if ((start != null && end == null) || (start != null && start.Id == end.Id))
                {
                    //fake a stop here.
                    end = start.Clone() as UniversalActivityRecord;
                    if (end == null)
                        return null;
                    end.Cr = "stop";
                    end.CrEvent = "Unspecified";
                    end.TsNow = start.TsNow + Convert.ToInt64(fileBytes.Length / (365 / 100M));
                }

                var startTime = start.TsNow;
                var endTime = end.TsNow;

                // Far-end users are pooled from every parent row with this key and de-duplicated
                // by Name, keeping the first one seen.
                activityRecords.Add(new RingdownActivityRecord
                {
                    ConnectionId = start.ConnectionId,
                    UcId = start.UcId,
                    ButtonName = start.ButtonName,
                    GroupId = start.GroupId,
                    GroupName = GetGroupName(start.GroupId),
                    StartAction = start.CrEvent,
                    StopAction = end.CrEvent,
                    StartTime = start.TsNow,
                    StopTime = end.TsNow,
                    Duration = (endTime - startTime),
                    FarEndUsers = parentRecords.Where(x => x.UcId == par.UcId && x.Ts == par.Ts).SelectMany(x => GetFarEndusers(x.FarEndUsers)).GroupBy(x => x.Name).Select(x => x.First()).ToList(),
                    Ts = start.Ts,
                });
            }

            ringdown.ActivityRecords = activityRecords;

            Upload(ringdown, fileBytes);
            return ringdown;
        }

        // This is for our audio files that don't have a UAR or PBUAR. We still want to log it as a call record because it could
        // have some other non-audio info linked to it.
        private CallRecordBase ProcessOrphan(RecordingFileQueueItem queueItem, string fileNameWithoutExtension, Byte[] fileBytes)
        {
            // A missing file is logged and gives null, so nothing is uploaded.
            if (!queueItem.FileExists())
            {
                _logService.Error("ProcessOrphan error='Processing an orphan record for a file that does not exist' filename=" + queueItem.Path);
                return null;
            }

            var creationTimeUtc = queueItem.FileCreationTimeUtc;
            // Year 1601 is treated as an unset creation time and is replaced with the current
            // local time minus OrphanMinutesDelay.
            if (creationTimeUtc.Year == 1601)
            {
                _logService.Error($"ProcessOrphan error='CreationDate is invalid' filename={queueItem.Path} createionTimeUtc={creationTimeUtc:u}");
                creationTimeUtc = DateTime.Now.AddMinutes(-OrphanMinutesDelay);
            }
            // Milliseconds since the Unix epoch; a time five seconds after it gives 5,000, and
            // StopTime adds the media duration to this value.
            var fileCreatedTimeStamp = (long)(creationTimeUtc - new DateTime(1970, 1, 1)).TotalMilliseconds;
            CallRecordBase processedCallRecord;

            // ToLower makes the prefix test case-insensitive. A name starting with "spk" gives a
            // shout-down record and "svc" a ring-down record. Anything else gives a bare
            // CallRecordBase, with -1 and 0 passed where the other calls pass Iface and start
            // time. Each record gets one activity with a fresh GUID in "N" format and "N/A"
            // placeholders.
            if (fileNameWithoutExtension.ToLower().StartsWith("spk"))
            {
                processedCallRecord = CreateCallRecord<ShoutDownCallRecord>(queueItem, fileBytes, AudioProfileStore.SelectedAudioProfile.DefaultShoutDownDevice, fileCreatedTimeStamp);
                processedCallRecord.ActivityRecords = new[] {new ShoutDownActivityRecord
                {
                    UcId = Guid.NewGuid().ToString("N"),
                    ConnectionId = "N/A",
                    Duration = queueItem.MediaDurationMilliseconds,
                    StartTime = fileCreatedTimeStamp,
                    StopTime = fileCreatedTimeStamp + queueItem.MediaDurationMilliseconds,
                    GroupName = "N/A",
                    ButtonName = "N/A",
                    FarEndUsers = new[] { new FarEndUserInformation { Name = "N/A", FirmName = "N/A", GroupId = -1, GroupName = "N/A" } },
                } };
            }

            else if (fileNameWithoutExtension.ToLower().StartsWith("svc"))
            {
                processedCallRecord = CreateCallRecord<RingDownCallRecord>(queueItem, fileBytes, AudioProfileStore.SelectedAudioProfile.DefaultRingDownDevice, fileCreatedTimeStamp);
                processedCallRecord.ActivityRecords = new[] {new RingdownActivityRecord
                {
                    UcId = Guid.NewGuid().ToString("N"),
                    ConnectionId = "N/A",
                    Duration = queueItem.MediaDurationMilliseconds,
                    GroupName = "N/A",
                    ButtonName = "N/A",
                    StartTime = fileCreatedTimeStamp,
                    StopTime = fileCreatedTimeStamp + queueItem.MediaDurationMilliseconds,
                    StartAction = "N/A",
                    StopAction = "N/A",
                    FarEndUsers = new[] { new FarEndUserInformation { Name = "N/A", FirmName = "N/A", GroupId = -1, GroupName = "N/A" } },
                } };
            }

            else
            {
                processedCallRecord = CreateCallRecord<CallRecordBase>(queueItem, fileBytes, -1, 0);
                processedCallRecord.ActivityRecords = new[] { new ActivityRecordBase { FarEndUsers = new[] { new FarEndUserInformation {Name = "N/A", FirmName = "N/A", GroupId = -1 , GroupName = "N/A" } } } };
            }

            Upload(processedCallRecord, fileBytes);
            return processedCallRecord;
        }

        /// <summary>
        /// Shutdown needs no extra work here, and the message is ignored.
        /// </summary>
        protected override void OnShutdown(string message) { }
    }
}
