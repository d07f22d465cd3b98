/*
 * Turns a queued recording file into a cloud dial tone call record and uploads it. Process matches
 * the file to a stored activity record by file-name prefix and loads the start and stop records
 * that share its UcId and Ts. When only a start exists, it builds a stop from it, then assembles a
 * single activity record with timing and far-end users. Files with no matching record go to
 * ProcessOrphan, which builds placeholder records from the file's creation time and media
 * duration. GetFarEndUsers merges the far-end user JSON of all loaded records, but only when
 * enhanced metadata is enabled.
 */
using System;
using System.Linq;
using C9CallTypes.CloudDialTone.Contracts;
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
using System.Collections.Generic;

namespace C9CallTypes.CloudDialTone.ActivityRecord
{
    public class CdtCallRecordService : CallRecordService
    {
        /// <summary>
        /// Minutes subtracted from the current UTC time when an orphan file's creation time reads
        /// as year 1601, so its start time falls ten minutes in the past.
        /// </summary>
        private const int OrphanMinutesDelay = 10;

        protected override CallRecordType CallRecordType => CallRecordType.CloudDialTone;

        public CdtCallRecordService(ILogService logService, IDbActivityRecordService dbActivityRecordService, IDatabaseQueueManager databaseQueueManager, IUserPreferenceCacheService userPreferenceCacheService, ICallRecordUploadRetryService callRecordUploadRetryService, IUserInfoCacheService userInfoCacheService, IEventAggregator eventAggregator, ICallRecordHttpClient callRecordHttpClient, IApplicationSettingsCacheService applicationSettingsCacheService, ICallRecordNotificationService callRecordNotificationService, ISystemIOService ioService, IRecordingLocationService recordingLocationService, IInvitationService invitationService, IAudioProfileStore audioProfileStore)
            : base(logService, dbActivityRecordService, databaseQueueManager, userPreferenceCacheService, callRecordUploadRetryService, userInfoCacheService, eventAggregator, callRecordHttpClient, applicationSettingsCacheService, callRecordNotificationService, ioService, recordingLocationService, invitationService, audioProfileStore)
        {
        }

        /// <summary>
        /// Returns false when the matched file's records give no usable start, and true otherwise,
        /// including when an orphan file no longer exists and the out record is null.
        /// </summary>
        public override bool Process(RecordingFileQueueItem queueItem, List<UniversalActivityRecord> fileRecords, out CallRecordBase processedCallRecord)
        {
            processedCallRecord = null;

            var fileNameWithoutExtension = _ioService.PathGetFileNameWithoutExtension(queueItem.Path);
            // Matching is by prefix, so a record whose File is "abc.wav" matches a path named
            // "abc.mp3". The first such record wins, and records with a null File are skipped.
            var fileRecord = fileRecords.FirstOrDefault(uar => uar.File != null && uar.File.StartsWith(fileNameWithoutExtension));
            if (fileRecord == null)
            {
                processedCallRecord = ProcessOrphan(queueItem, fileNameWithoutExtension, queueItem.FileBytes);
                return true;
            }

            var activityRecords = new List<CdtActivityRecord>();
            var uars = DbActivityRecordService.GetUAR(fileRecord.UcId, fileRecord.Ts).ToList();
            var startAr = uars.FirstOrDefault(uar => string.Equals(uar.Cr, "start"));
            var stopAr = uars.FirstOrDefault(uar => string.Equals(uar.Cr, "stop"));
            if (startAr == null && stopAr == null)
            {
                return false;
            }

            // The || short-circuits, so stopAr.Id is read only when stopAr is non-null; the second
            // clause covers a start and stop that are the same record.
            if ((startAr != null && stopAr == null) || (startAr != null && startAr.Id == stopAr.Id))
            {
                stopAr = startAr.Clone() as UniversalActivityRecord;
                if (stopAr == null)
                {
                    return false;
                }

                stopAr.Cr = "stop";
                stopAr.CrEvent = "Unspecified";
                // Estimates the stop time from file size: a 365,000-byte file adds 100,000 to the
                // start's TsNow.
                stopAr.TsNow = startAr.TsNow + Convert.ToInt64(queueItem.FileBytes.Length / 3.65M);
            }
            // Reached only when a stop record exists without a start.
            if (startAr == null)
            {
                _logService.Error("CDT CR Process: unable to find start AR for file: " + fileNameWithoutExtension);
                return false;
            }


            var startTime = startAr.TsNow;
            var stopTime = stopAr.TsNow;
            // Duration is stopTime minus startTime in TsNow units; for example, 1,000 and 61,000
            // give 60,000.
            activityRecords.Add(new CdtActivityRecord
            {
                UcId = startAr.UcId,
                Ts = startAr.Ts,
                ConnectionId = startAr.ConnectionId,
                ButtonName = startAr.ButtonName,
                UserNumber = startAr.MyNumber,
                StartAction = startAr.CrEvent,
                StopAction = stopAr.CrEvent,
                StartTime = startTime,
                StopTime = stopTime,
                Duration = stopTime - startTime,
                FarEndUsers = GetFarEndUsers(uars),
            });

            // The call record's start time is the start record's TsNow, which may differ from a
            // synthesized stop only by the size estimate above.
            var cr = CreateCallRecord<CdtCallRecord>(queueItem, queueItem.FileBytes, fileRecord.Iface, startTime);
            cr.ActivityRecords = activityRecords;
            Upload(cr, queueItem.FileBytes);
            processedCallRecord = cr;
            return true;
        }

        private CallRecordBase ProcessOrphan(RecordingFileQueueItem queueItem, string fileNameWithoutExtension, byte[] fileBytes)
        {
            // Returning null here makes Process report success with no record.
            if (!queueItem.FileExists())
            {
                _logService.Error("ProcessOrphan error='Processing an orphan record for a file that does not exist' filename=" + queueItem.Path);
                return null;
            }

            CallRecordBase cr;
            var creationTimeUtc = queueItem.FileCreationTimeUtc;
            // Year 1601 is the Windows file-time epoch, the value a zero file time converts to, so
            // it is treated as a missing creation date.
            if (creationTimeUtc.Year == 1601)
            {
                _logService.Error($"ProcessOrphan error='CreationDate is invalid' filename={queueItem.Path} createionTimeUtc={creationTimeUtc:u}");
                creationTimeUtc = DateTime.UtcNow.AddMinutes(-OrphanMinutesDelay);
            }
            // Milliseconds since the Unix epoch; a creation time of 1970-01-01 00:00:01 gives
            // 1000.
            var startTimestamp = (long)(creationTimeUtc - new DateTime(1970, 1, 1)).TotalMilliseconds;
            var mediaDurationMs = queueItem.MediaDurationMilliseconds;
            // Orphans of other types get a base record with device -1 and a bare activity record.
            if (queueItem.Path.ToCallRecordType() == CallRecordType.CloudDialTone)
            {
                cr = CreateCallRecord<CdtCallRecord>(queueItem, fileBytes, AudioProfileStore.SelectedAudioProfile.DefaultCloudDialToneDevice, startTimestamp);
                cr.ActivityRecords = new[]
                {
                    new CdtActivityRecord
                    {
                        // A fresh 32-hex-digit id with no hyphens is used because an orphan has no
                        // stored UcId.
                        UcId = Guid.NewGuid().ToString("N"),
                        StartAction = "N/A",
                        StopAction = "N/A",
                        UserNumber = "N/A",
                        Duration = mediaDurationMs,
                        StartTime = startTimestamp,
                        StopTime = startTimestamp + mediaDurationMs,
                        FarEndUsers = new[] { new CdtFarEndUserInformation { ConnectedNumber = "N/A", ContactName = "N/A", Name = "N/A" } }
                    }
                };
            }
            else
            {
                cr = CreateCallRecord<CallRecordBase>(queueItem, fileBytes, -1L, startTimestamp);
                cr.ActivityRecords = new[]
                {
                    new ActivityRecordBase
                    {
                        FarEndUsers = new[] { new CdtFarEndUserInformation { ConnectedNumber = "N/A", ContactName = "N/A", Name = "N/A" } }
                    }
                };
            }
            // Both branches upload before the record is returned.
            Upload(cr, fileBytes);
            return cr;
        }

        private IEnumerable<CdtFarEndUserInformation> GetFarEndUsers(List<UniversalActivityRecord> uars)
        {
            var collatedUsers = new List<CdtFarEndUserInformation>();
            // When the setting is 0, an empty list is returned and no JSON is parsed.
            if (UserPreferenceCacheService.CallAnalytics.EnableEnhancedMetadata == 0)
                return collatedUsers;

            var unfilteredUsers = uars.SelectMany(uar =>
            {
                var deserializedFarEnds = uar.FarEndUsers == null ? null : JsonConvert.DeserializeObject<List<CdtFarEndUserInformation>>(uar.FarEndUsers);
                // Far-end JSON that is missing or deserializes to null contributes no users.
                if (deserializedFarEnds == null)
                    return Enumerable.Empty<CdtFarEndUserInformation>();

                // The filter drops users whose ConnectedNumber is "N/A". Because the lazy
                // SelectMany is consumed by the loop below, each candidate is also checked against
                // users already added, so only the first user with a given Name is kept, even
                // across records.
                return deserializedFarEnds.Where(farEndUser => farEndUser.ConnectedNumber != "N/A" && collatedUsers.All(a => a.Name != farEndUser.Name));
            });

            // The enumeration must stay lazy and feed collatedUsers one item at a time;
            // materializing it first would run the Name check against an empty list.
            foreach (var cp in unfilteredUsers)
            {
                collatedUsers.Add(cp);
            }

            return collatedUsers;
        }
    }
}
