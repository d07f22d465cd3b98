/*
 * Sends a recording's bytes with descriptive form fields to a given URL, and treats the upload as
 * successful only when the server's status message matches a checksum computed locally from the
 * same bytes. Other responses are logged and mapped to Fail, FailTransient or, in the overload
 * with notes, FailInvalidAccessCredentials, while exceptions raised inside the upload become
 * FailTransient. The overload with notes also records each recording's start time in a shared
 * batch log event. SendArBatchLogAndResetCounter emits that event every 25 uploads, and
 * OnServiceStopped emits it on demand.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Checksum;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.VoiceRecording
{
    public class CallRecordingUploadService : ICallRecordingUploadService
    {
        private readonly ILogService _logService;
        /// <summary>
        /// Batch event shared across calls to the overload with notes: one property per upload,
        /// keyed by the recording's log path and valued with the UTC start time.
        /// </summary>
        private Logging.LogEventBuilder _arSplunkLogs;
        /// <summary>
        /// Uploads added to the current batch since it was last emitted or replaced.
        /// </summary>
        private int _arSplunkLogCounter;

        // This is include the log messages from Recording download to DB once file is uploaded to cloud
        // We will log the batches of 25 to the splunk, so ~ each message has 2 secs gap 
        private const int AR_SPLUNK_LOG_BATCH = 25;
        private readonly IChecksumService _checksumService;
        private readonly IRestCallService _restCallService;

        public CallRecordingUploadService(ILogService logService,
            IChecksumService checksumService,
            IRestCallService restCallService)
        {
            _logService = logService;
            _checksumService = checksumService;
            _restCallService = restCallService;
            // A batch event exists from construction on; the first upload's flush check replaces
            // it with a fresh one because the counter is still zero.
            _arSplunkLogs = new Logging.LogEventBuilder(_logService);
            _arSplunkLogs.Message("AR cloud upload Start Times ");
        }

        public async Task<CallRecordUploadResult> Upload(string url, RecordingFileQueueItem recording, string arType, IEnumerable<string> arNotes)
        {
            if (string.IsNullOrEmpty(url))
            {
                return CallRecordUploadResult.Fail;
            }

            // Because the flush runs before the add, the 25th entry is added on the 25th call and
            // emitted at the start of the 26th, which then becomes the first entry of the next
            // batch.
            SendArBatchLogAndResetCounter(false);

            _arSplunkLogCounter++;
            // A null log path is stored under an empty key.
            _arSplunkLogs.Property(recording.LogPath ?? "", DateTime.UtcNow.ToString());

            new Logging.LogEventBuilder(_logService)
                .Message("Start cloud upload")
                .Property("Recording", recording.LogPath)
                .Info(Loggers.Splunk);

            try
            {
                // The checksum is computed once and serves both as the checksum form field and as
                // the value the response must echo.
                var fileMd5 = _checksumService.ComputeChecksum(recording.FileBytes);

                // Notes are sent as JSON text; a null notes sequence becomes the text null.
                var nameValueCollection = new Dictionary<string, string>
                {
                    { "checksum", fileMd5 },
                    { "playbackDuration", recording.MediaDurationMilliseconds.ToString() },
                    { "transmittedSpeechDuration", recording.TransmittedSpeechDuration.ToString() },
                    { "receivedSpeechDuration", recording.ReceivedSpeechDuration.ToString() },
                    { "recordingStorage", recording.RecordingStorage.ToString() },
                    { "notes", JsonConvert.SerializeObject(arNotes) },
                    { "artype", arType }
                };

                // Only the sent file name changes: every ".mp4" in the path becomes ".m4a", so
                // a.mp4 is sent as a.m4a while the bytes stay the same.
                var resp = await _restCallService.UploadFileAsync<string>(url, nameValueCollection, recording.Path.Replace(".mp4", ".m4a"), recording.FileBytes, "Failed to upload recording file");

                // The server's status message is compared against the local checksum.
                var checksum = resp.StatusMsg;
                if (string.Equals(checksum, fileMd5))
                {
                    new Logging.LogEventBuilder(_logService)
                        .Message("Cloud upload success")
                        .Property("Recording", recording.LogPath)
                        .Info();
                    return CallRecordUploadResult.Success;
                }

                new Logging.LogEventBuilder(_logService)
                     .Message("Recording upload failure to DORBEDEX cloud")
                    .Property("Recording", recording.LogPath)
                    .Property("Notes", JsonConvert.SerializeObject(arNotes))
                    .Property("Status", resp.Status.ToString())
                    .Property("Checksum", checksum)
                    .Error();

                // The transient status is tested first, then unauthorized; any other status is a
                // plain Fail.
                return resp.Status.IsTransient() ? CallRecordUploadResult.FailTransient : resp.Status.IsUnauthorized() ? CallRecordUploadResult.FailInvalidAccessCredentials : CallRecordUploadResult.Fail;
            }
            catch (WebException ex)
            {
                new Logging.LogEventBuilder(_logService)
                    .Message("Recording upload failure to DORBEDEX cloud")
                    .Exception(ex)
                    .Property("Recording", recording.LogPath)
                    .Property("Notes", JsonConvert.SerializeObject(arNotes))
                    .Property("Status", ex.Status.ToString())
                    .Error();
            }
            catch (Exception ex)
            {
                new Logging.LogEventBuilder(_logService)
                    .Message("Recording upload failure to DORBEDEX cloud")
                    .Property("Recording", recording.LogPath)
                    .Property("Notes", JsonConvert.SerializeObject(arNotes))
                    .Exception(ex)
                    .Error();
            }

            // Reached only after one of the catch blocks, so a WebException or any other exception
            // is reported as transient rather than as Fail.
            return CallRecordUploadResult.FailTransient;
        }

        /// <summary>
        /// Same upload and checksum test as the overload above, but without the batch start-time
        /// log, the notes and artype fields, or the unauthorized result.
        /// </summary>
        public async Task<CallRecordUploadResult> Upload(string url, RecordingFileQueueItem recording)
        {
            if (string.IsNullOrEmpty(url))
            {
                return CallRecordUploadResult.Fail;
            }

            new Logging.LogEventBuilder(_logService)
                .Message("Start cloud upload")
                .Property("Recording", recording.LogPath)
                .Info(Loggers.Splunk);

            try
            {
                var fileMd5 = _checksumService.ComputeChecksum(recording.FileBytes);

                var nameValueCollection = new Dictionary<string, string>
                {
                    { "checksum", fileMd5 },
                    { "playbackDuration", recording.MediaDurationMilliseconds.ToString() },
                    { "transmittedSpeechDuration", recording.TransmittedSpeechDuration.ToString() },
                    { "receivedSpeechDuration", recording.ReceivedSpeechDuration.ToString() },
                    { "recordingStorage", recording.RecordingStorage.ToString() }
                };

                var resp = await _restCallService.UploadFileAsync<string>(url, nameValueCollection, recording.Path.Replace(".mp4", ".m4a"), recording.FileBytes, "Failed to upload recording file");

                var checksum = resp.StatusMsg;
                if (string.Equals(checksum, fileMd5))
                {
                    new Logging.LogEventBuilder(_logService)
                        .Message("Cloud upload success")
                        .Property("Recording", recording.LogPath)
                        .Info();
                    return CallRecordUploadResult.Success;
                }

                new Logging.LogEventBuilder(_logService)
                     .Message("Recording upload failure to DORBEDEX cloud")
                    .Property("Recording", recording.LogPath)
                    .Property("Status", resp.Status.ToString())
                    .Property("Checksum", checksum)
                    .Error();

                // All non-transient statuses, unauthorized ones included, give Fail here.
                return resp.Status.IsTransient() ? CallRecordUploadResult.FailTransient : CallRecordUploadResult.Fail;
            }
            catch (WebException ex)
            {
                new Logging.LogEventBuilder(_logService)
                    .Message("Recording upload failure to DORBEDEX cloud")
                    .Property("Recording", recording.LogPath)
                    .Property("Status", ex.Status.ToString())
                    .Error();
            }
            catch (Exception ex)
            {
                new Logging.LogEventBuilder(_logService)
                    .Message("Recording upload failure to DORBEDEX cloud")
                    .Property("Recording", recording.LogPath)
                    .Exception(ex)
                    .Error();
            }

            return CallRecordUploadResult.FailTransient;
        }

        /// <summary>
        /// Emits the batch when it holds 25 or more entries, or at once when forced; an event with
        /// no properties is not sent. Whenever the counter is zero afterwards, a new empty event
        /// replaces the old one.
        /// </summary>
        private void SendArBatchLogAndResetCounter(bool force)
        {
            if (_arSplunkLogCounter >= AR_SPLUNK_LOG_BATCH || force)
            {
                if (_arSplunkLogs.HasProperties())
                {
                    _arSplunkLogs.Info(Loggers.ActivityRecord);
                }

                _arSplunkLogCounter = 0;
            }

            if (_arSplunkLogCounter == 0)
            {
                _arSplunkLogs = new Logging.LogEventBuilder(_logService);
                _arSplunkLogs.Message("AR cloud upload Start Times ");
            }
        }

        /// <summary>
        /// Forces out a partial batch, such as 7 pending start times, and leaves a fresh empty
        /// batch with the counter at zero.
        /// </summary>
        public void OnServiceStopped()
        {
            SendArBatchLogAndResetCounter(true);
        }
    }
}
