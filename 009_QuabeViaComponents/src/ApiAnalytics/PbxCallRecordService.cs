/*
 * Turns one queued PBX recording file into an uploaded call record. Process selects the activity
 * records whose File names the recording and loads each one's related records through
 * DbActivityRecordService.GetUAR. From each set it pairs one start-like and one stop-like record
 * into a PbxActivityRecord, then calls Upload once with all of them. When no record names the
 * file, it waits until the file has gone unwritten for OrphanMinutesDelay minutes and then hands
 * it to ProcessOrphan, which uploads a record timed from the file's creation time. A false return
 * means nothing was uploaded on this pass.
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
    public class PbxCallRecordService : CallRecordService
    {
        /// <summary>
        /// Minutes a file with no matching records must stay unchanged before it goes out as an
        /// orphan; ProcessOrphan also uses it to back-date an orphan whose creation time is
        /// unusable.
        /// </summary>
        private const int OrphanMinutesDelay = 10;
        protected override CallRecordType CallRecordType => CallRecordType.Pbx;

        public PbxCallRecordService(
            ILogService logService, IDbActivityRecordService dbActivityRecordService, 
            IDatabaseQueueManager databaseQueueManager, IUserPreferenceCacheService userPreferenceCacheService,
            ICallRecordUploadRetryService callRecordUploadRetryService, 
            IUserInfoCacheService userInfoCacheService, IEventAggregator eventAggregator,
            ICallRecordHttpClient callRecordHttpClient,
            IApplicationSettingsCacheService applicationSettingsCacheService, 
            ICallRecordNotificationService callRecordNotificationService, 
            ISystemIOService ioService, IRecordingLocationService recordingLocationService,
            IInvitationService invitationService,
            IAudioProfileStore audioProfileStore)
                : base(logService, dbActivityRecordService, databaseQueueManager, userPreferenceCacheService,
                callRecordUploadRetryService, userInfoCacheService, eventAggregator,
                callRecordHttpClient, applicationSettingsCacheService,
            callRecordNotificationService, ioService, recordingLocationService,invitationService, audioProfileStore)
        {

        }

        /// <summary>
        /// Returns true once the file is dealt with, setting processedCallRecord to the uploaded
        /// record or to whatever ProcessOrphan returned. Returns false, leaving processedCallRecord
        /// null, while an orphan is still inside its wait or when any matched record lacks a usable
        /// start. One bad record stops the whole file, even if earlier records were already paired,
        /// because the upload happens only after the loop.
        /// </summary>
        public override bool Process(RecordingFileQueueItem queueItem, List<UniversalActivityRecord> fileRecords,
            out CallRecordBase processedCallRecord)
        {
            processedCallRecord = null;
            // For a path ending in sdt12.wav the stem is sdt12: a record File of sdt12.wav or
            // sdt12_a matches, but sdt123.wav does not, since the character after the stem is a
            // digit; StartsWith here is case-sensitive.
            var recordingFileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(queueItem.Path);
            // Every record naming this file is kept, since a PBX recording can span several calls
            // or hold segments; a further digit after the name belongs to another file's counter.
            var fileRecord =
                fileRecords
                    .Where(uar => uar.File != null && uar.File.StartsWith(recordingFileNameWithoutExtension)
                        && (uar.File.Length == recordingFileNameWithoutExtension.Length || !char.IsDigit(uar.File[recordingFileNameWithoutExtension.Length])))
                    .ToList();

            // handle the orphan recordings where there are no records.
            if (fileRecord.Count == 0) 
            {
                // The wait compares LastFileWriteTime plus 600 seconds with DateTime.Now, so a
                // file last written at 09:00 first qualifies as an orphan at 09:10.
                const int delayMinutes = OrphanMinutesDelay;

                // if we wait a while, it will upload as an orphan record
                if (queueItem.LastFileWriteTime + TimeSpan.FromSeconds(delayMinutes * 60) > DateTime.Now)
                {
                    return false;
                }

                // send a record with no start time
                processedCallRecord = ProcessOrphan(queueItem, recordingFileNameWithoutExtension, queueItem.FileBytes);
                // True is returned even when ProcessOrphan gives back null because the file no
                // longer exists.
                return true;
            }

            // Get the start and stop for the actions. Even tho there may be more then one in each record, we are really just grabbing the first
            // since a UAR can only have one 'start' and one 'end'

            var recordStart = fileRecord.FirstOrDefault();

            // there was no start record !!
            if (recordStart == null)
            {
                return false;
            }


            // The call record's interface and time come from the first matched record only,
            // however many records match.
            var callRecord = CreateCallRecord<PbxCallRecord>(queueItem, queueItem.FileBytes, recordStart.Iface,
                recordStart.TsNow);

            var activityRecords = new List<PbxActivityRecord>();
            foreach (var record in fileRecord)
            {
                // Related records are fetched per matched record by its UcId and Ts. A record with
                // Cr exactly "start" wins; otherwise the first offHold, then offHoldXfer, then
                // offHoldConf event is used.
                var callRecords = DbActivityRecordService.GetUAR(record.UcId, record.Ts).ToList();
                var startRecord = callRecords.FirstOrDefault(uar => string.Equals(uar.Cr, "start")) ??
                                  callRecords.FirstOrDefault(uar => string.Equals(uar.CrEvent, "offHold"))
                                  ?? callRecords.FirstOrDefault(uar => string.Equals(uar.CrEvent, "offHoldXfer")) 
                                  ?? callRecords.FirstOrDefault(uar => string.Equals(uar.CrEvent, "offHoldConf"));

                // The stop is chosen the same way: Cr "stop" first, then onHold, onHoldXfer and
                // onHoldConf. string.Equals is ordinal and case-sensitive, so "Stop" would not
                // match.
                var stopRecord = callRecords.FirstOrDefault(uar => string.Equals(uar.Cr, "stop"))
                    ?? callRecords.FirstOrDefault(uar => string.Equals(uar.CrEvent, "onHold"))
                    ?? callRecords.FirstOrDefault(uar => string.Equals(uar.CrEvent, "onHoldXfer"))
                    ?? callRecords.FirstOrDefault(uar => string.Equals(uar.CrEvent, "onHoldConf"));

                // The file fails here only when both ends are missing. A missing stop alone is
                // estimated below, and a present stop without a start fails at the later start
                // check.
                if (startRecord == null && stopRecord == null)
                {
                    // didn't find how it started or how it stopped
                   return false;
                }

                // cloned record has been updated with a new Ts
                if (startRecord != null && stopRecord == null || startRecord != null && startRecord.Id == stopRecord.Id)
                {
                    // The Id comparison in the condition only runs when stopRecord is non-null,
                    // because && binds tighter than || and the first pair already covers a null
                    // stop.
                    stopRecord = startRecord.Clone() as UniversalActivityRecord;

                    // The as-cast yields null if Clone returns something other than a
                    // UniversalActivityRecord; the file then stays unprocessed.
                    if (stopRecord == null)
                    {
                        return false;
                    }

                    stopRecord.Cr = "stop";
                    stopRecord.CrEvent = "Unspecified";
                    // The estimated stop adds file size divided by 3.65 to the start's TsNow. A
                    // 73,000-byte file adds 20,000, so a start of 1,000,000 gives a stop of
                    // 1,020,000; Convert.ToInt64 rounds the decimal to the nearest integer, ties
                    // to even.
                    stopRecord.TsNow = startRecord.TsNow + Convert.ToInt64((decimal)queueItem.FileBytes.Length / 3.65m);
                }

                // This is reached when a stop-like record exists without a start-like one; nothing
                // is uploaded for the file.
                if (startRecord == null)
                {
                    _logService.Error("Pbx CR Process: unable to find start AR for file: " + recordingFileNameWithoutExtension);
                    return false;
                }

                var startTime = startRecord.TsNow;
                var stopTime = stopRecord.TsNow;

                // UcId joins the start's UcId and Ts. Duration is stop minus start TsNow, so
                // 1,020,000 minus 1,000,000 gives 20,000. Far-end users are read from the stop
                // record's JSON.
                activityRecords.Add(new PbxActivityRecord
                {
                    UcId = startRecord.UcId + startRecord.Ts,
                    UserNumber = startRecord.MyNumber,
                    StartAction = startRecord.CrEvent,
                    StopAction = stopRecord.CrEvent,
                    StartTime = startRecord.TsNow,
                    StopTime = stopRecord.TsNow,
                    Duration = stopTime - startTime,
                    FarEndUsers = GetPbxFarEndusers(stopRecord.FarEndUsers),
                    Ts = startRecord.Ts
                });
            }

            // processedCallRecord is set only after Upload returns, so an exception thrown by
            // Upload leaves it null.
            callRecord.ActivityRecords = activityRecords;

            Upload(callRecord, queueItem.FileBytes);
            processedCallRecord = callRecord;
            return true;

        }

        /// <summary>
        /// Builds a record for a file that no activity record names, and returns null without
        /// uploading when the file no longer exists. Names starting with sdt, in any case, get a
        /// PbxCallRecord on the selected audio profile's default PBX device, with one N/A activity
        /// record spanning the media duration. Every other name gets a bare CallRecordBase whose
        /// single activity record holds only an N/A far-end user. Either record is uploaded before
        /// returning.
        /// </summary>
        private CallRecordBase ProcessOrphan(RecordingFileQueueItem queueItem, string fileNameWithoutExtension, byte[] fileBytes)
        {
            if (!queueItem.FileExists())
            {
                _logService.Error($"ProcessOrphan error='Processing an orphan record for a file that does not exist' filename={queueItem.Path}");
                return null;
            }

            CallRecordBase callRecord;
            var fileCreationTimeUTC = queueItem.FileCreationTimeUtc;

            // A creation time in year 1601 is logged as invalid and replaced with local now minus
            // OrphanMinutesDelay minutes.
            if (fileCreationTimeUTC.Year == 1601)
            {
                _logService.Error($"ProcessOrphan error='CreationDate is invalid' filename={queueItem.Path} createionTimeUtc={fileCreationTimeUTC:u}");
                // set it to now minus OrphanMinutesDelay
                fileCreationTimeUTC = DateTime.Now.AddMinutes(-OrphanMinutesDelay);
            }

            // ts counts whole milliseconds from the Unix epoch; a creation time 2.5 seconds after
            // it gives 2500.
            var ts = (long)(fileCreationTimeUTC - new DateTime(1970, 1, 1)).TotalMilliseconds;
            // StopTime is ts plus this duration, so a 30,000 ms recording at ts 5,000 ends at
            // 35,000.
            var duration = queueItem.MediaDurationMilliseconds;

            // ToLower uses the current culture, so SDT5 and Sdt5 both take this branch.
            if (fileNameWithoutExtension.ToLower().StartsWith("sdt"))
            {
                callRecord = CreateCallRecord<PbxCallRecord>(queueItem, fileBytes,
                    AudioProfileStore.SelectedAudioProfile.DefaultPbxDevice, ts);

                callRecord.ActivityRecords = new[]
                {
                    new PbxActivityRecord
                    {
                        // Each orphan gets a new GUID in N format (32 hex digits without hyphens),
                        // so two orphans never share a UcId.
                        UcId = Guid.NewGuid().ToString("N"),
                        StartAction = "N/A",
                        StopAction = "N/A",
                        UserNumber = "N/A",
                        Duration = duration,
                        StartTime = ts,
                        StopTime = ts + duration,
                        FarEndUsers = new[]
                        {
                            new PbxFarEndUserInformation
                            {
                                ConnectedNumber = "N/A",
                                ContactName = "N/A",
                                Name = "N/A"
                            }
                        }
                    }
                };
            }
            else
            {
                // -1L is passed where the other branches pass a device or interface value, and no
                // activity times are set.
                callRecord = CreateCallRecord<CallRecordBase>(queueItem, fileBytes, -1L, ts);

                callRecord.ActivityRecords = new[]
                {
                    new ActivityRecordBase
                    {
                        FarEndUsers = new[]
                        {
                            new PbxFarEndUserInformation
                            {
                                ConnectedNumber = "N/A",
                                ContactName = "N/A",
                                Name = "N/A"
                            }
                        }
                    }
                };
            }

            Upload(callRecord, fileBytes);

            return callRecord;
        }

        /// <summary>
        /// When EnableEnhancedMetadata is 0 the list is empty whatever the JSON says. Otherwise
        /// Json.NET deserializes the JSON, so malformed text throws and a JSON null literal yields
        /// null.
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
