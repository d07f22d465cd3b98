/*
 * Turns a recorded audio file into a cloud dial tone call record and uploads it. Process finds the
 * activity record whose File name starts with the recording's base name and loads every record for
 * the same UcId and Ts. It builds one CdtActivityRecord from the "start" and "stop" records, then
 * hands the result to the base class's CreateCallRecord and Upload. When no activity record
 * matches the file, ProcessOrphan builds a record filled with "N/A" placeholders, dated from the
 * file's creation time. GetFarEndUsers merges the far-end users stored as JSON on each record, and
 * only when enhanced metadata is enabled.
 */
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using QuabeVia.Components.RequestInvitation;
using Newtonsoft.Json;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using C9Logging.Contracts;

namespace QuabeVia.Components.ApiAnalytics
{
    /// <summary>
    /// Only the matching, pairing and orphan handling live here; record creation, upload and the
    /// injected services come from CallRecordService.
    /// </summary>
    public class CdtCallRecordService: CallRecordService
    {
        /// <summary>
        /// Minutes subtracted from the current time to stand in for an unusable file creation time
        /// in ProcessOrphan.
        /// </summary>
        private const int OrphanMinutesDelay = 10;
        protected override CallRecordType CallRecordType => CallRecordType.CloudDialTone;

        public CdtCallRecordService(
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
            IAudioProfileStore audioProfileStore)
            : base(logService,
                  dbActivityRecordService,
                  databaseQueueManager,
                  userPreferenceCacheService,
                  callRecordUploadRetryService,
                  userInfoCacheService,
                  eventAggregator,
                  callRecordHttpClient,
                  applicationSettingsCacheService,
                  callRecordNotificationService,
                  ioService,
                  recordingLocationService,
                  invitationService,
                  audioProfileStore)
        {
        }

        /// <summary>
        /// Returns false without a record when the matching records lack a usable start. Returns
        /// true when a record was uploaded, and also on the orphan path even if ProcessOrphan
        /// returned null for a missing file.
        /// </summary>
        public override bool Process(RecordingFileQueueItem queueItem, List<UniversalActivityRecord> fileRecords, out CallRecordBase processedCallRecord)
        {
            processedCallRecord = null;

            var file = _ioService.PathGetFileNameWithoutExtension(queueItem.Path);
            // Prefix match on the name without extension, so "rec1" matches a File of "rec1.wav".
            // The first match in list order wins.
            var fileUar = fileRecords.FirstOrDefault(uar => uar.File != null && uar.File.StartsWith(file));

            if (fileUar == null)
            {
                processedCallRecord = ProcessOrphan(queueItem, file, queueItem.FileBytes);
                return true;
            }

            var activityRecordCdr = new List<CdtActivityRecord>();

            // Every activity record of the same connection, identified by UcId plus Ts, supplies
            // the start, the stop and the far-end users.
            var connection = DbActivityRecordService.GetUAR(fileUar.UcId, fileUar.Ts).ToList();
            var startUar = connection.FirstOrDefault(uar => string.Equals(uar.Cr, "start"));
            var stopUar = connection.FirstOrDefault(uar => string.Equals(uar.Cr, "stop"));

            if (startUar == null && stopUar == null)
            {
                return false;
            }

            // A stop is synthesised when there is a start but no stop, or when both lookups
            // returned the same record. If startUar is null the second test short-circuits, so
            // stopUar.Id is never read then.
            if ((startUar != null && stopUar == null)
                || (startUar != null && startUar.Id == stopUar.Id))
            {
                stopUar = startUar.Clone() as UniversalActivityRecord;
                if (stopUar == null)
                {
                    return false;
                }
                stopUar.Cr = "stop";
                stopUar.CrEvent = "Unspecified";
                // The synthetic stop time grows with file size: a 36,500-byte file adds 36500 /
                // 3.65 = 10,000 to the start's TsNow.
                stopUar.TsNow = startUar.TsNow + Convert.ToInt64(queueItem.FileBytes.Length / 3.65m);
            }

            // Reached with a stop but no start; no stop is synthesised in that case, so the file
            // is rejected.
            if (startUar == null)
            {
                _logService.Error("CDT CR Process: unable to find start AR for file: " + file);
                return false;
            }

            // Duration, start and stop all come from TsNow, so duration is simply stop minus
            // start.
            var duration = stopUar.TsNow - startUar.TsNow;
            var start = startUar.TsNow;
            var stop = stopUar.TsNow;

            activityRecordCdr.Add(new CdtActivityRecord
            {
                UcId = startUar.UcId,
                Ts = startUar.Ts,
                ConnectionId = startUar.ConnectionId,
                ButtonName = startUar.ButtonName,
                UserNumber = startUar.MyNumber,
                StartAction = startUar.CrEvent,
                StopAction = stopUar.CrEvent,
                StartTime = start,
                StopTime = stop,
                Duration = duration,
                FarEndUsers = GetFarEndUsers(connection)
            });

            // The interface comes from the file-matched record (fileUar), while the start time
            // comes from the "start" record.
            var cr = CreateCallRecord<PbxCallRecord>(queueItem, queueItem.FileBytes, fileUar.Iface, start);

            cr.ActivityRecords = activityRecordCdr;

            Upload(cr, queueItem.FileBytes);
            processedCallRecord = cr;
            return true;
        }

        /// <summary>
        /// Returns null, without uploading, when the queued file no longer exists on disk.
        /// </summary>
        private CallRecordBase ProcessOrphan(RecordingFileQueueItem queueItem, string fileNameWithoutExtension, byte[] fileBytes)
        {
            if (!queueItem.FileExists())
            {
                _logService.Error("ProcessOrphan error='Processing an orphan record for a file that does not exist' filename=" + queueItem.Path);
                return null;
            }

            CallRecordBase cr = null;
            var creationTimeUtc = queueItem.FileCreationTimeUtc;

            // A year of 1601 is treated as an invalid creation date, as the log line says. The
            // fallback is the current clock minus OrphanMinutesDelay.
            if (creationTimeUtc.Year == 1601)
            {
                _logService.Error($"ProcessOrphan error='CreationDate is invalid' filename={queueItem.Path} createionTimeUtc={creationTimeUtc:u}");
                creationTimeUtc = DateTime.Now.AddMinutes(-OrphanMinutesDelay);//roughly the time before the processing service ran
            }

            // Milliseconds since 1970-01-01. For example, a creation time of 1970-01-01 00:00:10
            // gives 10,000; StopTime is then start plus the media duration.
            var start = (long)(creationTimeUtc - new DateTime(1970, 1, 1)).TotalMilliseconds;
            var duration = queueItem.MediaDurationMilliseconds;
            
            // The recording type is read from the path. A cloud dial tone file gets a
            // PbxCallRecord on the selected profile's default cloud dial tone device; any other
            // file gets a base record with interface -1 and no timing data.
            if (queueItem.Path.ToCallRecordType() == CallRecordType.CloudDialTone)
            {
                cr = CreateCallRecord<PbxCallRecord>(queueItem, fileBytes, AudioProfileStore.SelectedAudioProfile.DefaultCloudDialToneDevice, start);
                cr.ActivityRecords = new[] {
                    new CdtActivityRecord() {
                        // Orphans have no real connection id, so a new GUID in "N" format (32 hex
                        // digits, no hyphens) is used.
                        UcId = Guid.NewGuid().ToString("N"),
                        StartAction = "N/A",
                        StopAction = "N/A",
                        UserNumber = "N/A",
                        Duration = duration,
                        StartTime = start,
                        StopTime =  start + duration,
                        FarEndUsers = new[] {
                              new CdtFarEndUserInformation {
                                Name = "N/A",
                                ConnectedNumber = "N/A",
                                ContactName = "N/A"
                              }
                        }
                    }
                };
            }
            else
            {
                cr = CreateCallRecord<CallRecordBase>(queueItem, fileBytes, -1, start);
                cr.ActivityRecords = new []
                {
                    new ActivityRecordBase
                    {
                        FarEndUsers = new []
                        {
                            new CdtFarEndUserInformation
                            {
                                Name = "N/A",
                                ConnectedNumber = "N/A",
                                ContactName = "N/A"
                            }
                        }
                    }
                };
            }

            Upload(cr, fileBytes);

            return cr;
        }

        /// <summary>
        /// Returns an empty list when EnableEnhancedMetadata is None, or when no record carries
        /// far-end users.
        /// </summary>
        private IEnumerable<CdtFarEndUserInformation> GetFarEndUsers(List<UniversalActivityRecord> uars)
        {
            var collatedUsers = new List<CdtFarEndUserInformation>();

            if (UserPreferenceCacheService.CallAnalytics.EnableEnhancedMetadata != EnhancedMetadataOptions.None)
            {
                // The LINQ chain is lazy, so each candidate is checked against collatedUsers after
                // the earlier ones were added. Names A, B on one record and A, C on another give
                // A, B, C. Users whose ConnectedNumber is "N/A" are dropped, and a record with
                // null FarEndUsers contributes nothing.
                foreach (var farEndUser in uars
                .SelectMany(uar => (uar.FarEndUsers == null ? null : JsonConvert.DeserializeObject<List<CdtFarEndUserInformation>>(uar.FarEndUsers))?
                    .Where(farEndUser => farEndUser.ConnectedNumber != "N/A" && collatedUsers.All(a => a.Name != farEndUser.Name))
                    ?? Enumerable.Empty<CdtFarEndUserInformation>()))
                {
                    collatedUsers.Add(farEndUser);
                }
            }

            return collatedUsers;
        }
    }
}
