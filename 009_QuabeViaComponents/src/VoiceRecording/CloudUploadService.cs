/*
 * Uploads one queued recording through IRestCallService and reports success only when the
 * response's StatusMsg equals the checksum computed locally over the bytes sent. UploadV2 sends
 * the checksum, durations and notes as headers, while UploadV1 puts the checksum and values parsed
 * from the first note into the query string. Both treat items marked Local or None as done without
 * sending anything. Each upload adds its start time to a batched log event that
 * SendArBatchLogAndResetCounter renews every 25 uploads and OnServiceStopped forces. The counter
 * and builder are instance state shared by both methods with no locking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Checksum;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using Newtonsoft.Json;
using C9Logging.Contracts;

namespace QuabeVia.Components.VoiceRecording
{
    public class CloudUploadService : ICloudUploadService
    {
        private readonly ILogService _logService;
        private readonly IRestCallService _restCallService;
        private readonly IChecksumService _checksumService;
        /// <summary>
        /// Collects one property per upload, keyed by LogPath (or "-" when null) with the UTC start
        /// time as value.
        /// </summary>
        private LogEventBuilder _arSplunkLogs;
        private int _arSplunkLogCounter = 0;
        private const int _arSplunkLogBatch = 25;

        public CloudUploadService(ILogService logService, IRestCallService restCallService, IChecksumService checksumService)
        {
            _logService = logService;
            _restCallService = restCallService;
            _checksumService = checksumService;
            _arSplunkLogs = new LogEventBuilder(_logService); 
            _arSplunkLogs.Message("AR cloud upload Start Times ");
        }
        
        public async Task<CloudResponse> UploadV2(RecordingFileQueueItem recordingFile, IEnumerable<string> notes, string uri)
        {
            // A new response has IsSuccess false and StatusCode 0, so a missing file or a caught
            // exception returns a failure with code 0.
            var resp = new CloudResponse();
            // These statuses have no cloud step left, so they are reported as success without any
            // request.
            if (recordingFile.UploadStatus == RecordingStorage.Local || recordingFile.UploadStatus == RecordingStorage.None)
            {
                resp.IsSuccess = true;
                return resp;
            }
            try
            {
                // Runs before counting: with 25 already counted, this call handles the full batch
                // and starts a new builder, and the current upload becomes the first entry of that
                // batch.
                SendArBatchLogAndResetCounter(false);
                _arSplunkLogCounter++;
                _arSplunkLogs.Property(recordingFile.LogPath ?? "-", DateTime.UtcNow);

                _logService.Info("Start cloud upload " + recordingFile.LogPath, Loggers.Diagnostics);
                // This only stops when the bytes are null and the file is also missing; the
                // checksum and upload below use FileBytes, or the file content when those are null.
                if (recordingFile.FileBytes == null && !File.Exists(recordingFile.Path))
                {
                    _logService.Error("The file does not exist. " + recordingFile.LogPath);
                    return resp;
                }
                
                // Queued bytes take priority; the file is read only when FileBytes is null.
                var fileBytes = recordingFile.FileBytes ?? File.ReadAllBytes(recordingFile.Path);
                var fileMd5 = _checksumService.ComputeChecksum(fileBytes);
                var arHeader = new Dictionary<string, string>
                {
                    { "checksum", fileMd5 },
                    { "playbackDuration", recordingFile.MediaDurationMilliseconds.ToString() },
                    { "transmittedSpeechDuration", recordingFile.TransmittedSpeechDuration.ToString() },
                    { "receivedSpeechDuration", recordingFile.ReceivedSpeechDuration.ToString() },
                };
                // Notes are sent as a JSON array, e.g. ["a","b"], and the header is left out when
                // there are none. A null notes argument throws here and ends in the general catch
                // as a failure.
                if (notes.Any()) 
                    arHeader.Add("notes", JsonConvert.SerializeObject(notes));
                
                // Replace changes every ".mp4" in the path to ".m4a" in the name passed along; the
                // bytes themselves are unchanged.
                var response = await _restCallService.UploadFileAsync<string>(uri, arHeader, recordingFile.Path.Replace(".mp4", ".m4a"), fileBytes, "Failed to upload recording file");
                var responseChecksum = response.StatusMsg;
                // string.Equals is ordinal and case-sensitive, so a checksum returned in a
                // different letter case counts as a failure.
                resp.IsSuccess = string.Equals(responseChecksum, fileMd5);
                // The HTTP status is kept even when the checksums do not match.
                resp.StatusCode = response.Status;
                if (resp.IsSuccess)
                {
                    _logService.Info("Cloud upload success " + recordingFile.LogPath);
                }
                else
                {
                    _logService.Error("Recording upload failure to DORBEDEX cloud for " + recordingFile.LogPath + ". Unable to match checksum value=" + responseChecksum + ".");
                }
            }
            catch (WebException e)
            {
                _logService.Error(e, $"Recording upload failure to DORBEDEX cloud for {recordingFile.LogPath} with error status={e.Status}.");
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Recording upload failure to DORBEDEX cloud for {recordingFile.LogPath}. Exception=\"{e}\".");
            }

            return resp;
        }
        
        /// <summary>
        /// Same flow as UploadV2, except that everything is carried in the query string and no
        /// extra headers are sent.
        /// </summary>
        public async Task<CloudResponse> UploadV1(RecordingFileQueueItem recordingFile, IEnumerable<string> notes,  string uri)
        {
            var resp = new CloudResponse();
            if (recordingFile.UploadStatus == RecordingStorage.Local || recordingFile.UploadStatus == RecordingStorage.None)
            {
                resp.IsSuccess = true;
                return resp;
            }
            
            try
            {
                SendArBatchLogAndResetCounter(false);
                _arSplunkLogCounter++;
                _arSplunkLogs.Property(recordingFile.LogPath ?? "-", DateTime.UtcNow);
                
                _logService.Info("Start cloud upload " + recordingFile.LogPath, Loggers.Diagnostics);
                if (recordingFile.FileBytes == null && !File.Exists(recordingFile.Path))
                {
                    _logService.Error("The file does not exist. " + recordingFile.LogPath);
                    return resp;
                }

                var fileBytes = recordingFile.FileBytes ?? File.ReadAllBytes(recordingFile.Path);
                var fileMd5 = _checksumService.ComputeChecksum(fileBytes);
                // The checksum travels as the first query parameter.
                var uriWithMd5 = uri + "?checksum=" + fileMd5;
                
                // Only the first note is used. If it holds ucID, ts or tsnow, those values are
                // appended unescaped, and the whole note is appended escaped as ar; e.g. with only
                // ts present the result is uri?checksum=X&ts=T&ar=escaped-note.
                var arStr = notes.FirstOrDefault();
                if (!string.IsNullOrEmpty(arStr))
                {
                    var reconnectStrings = CallRecordHelper.ParseRawArs(arStr);
                    var onHoldMediaIdStr = reconnectStrings.TryGetValue("ucID", out var onHoldMediaId) ? "&ucID=" + onHoldMediaId : string.Empty;
                    var originalCallTimestampStr = reconnectStrings.TryGetValue("ts", out var originalCallTimestamp) ? "&ts=" + originalCallTimestamp : string.Empty;
                    var originCallTimestampStr = reconnectStrings.TryGetValue("tsnow", out var originCallTimestamp) ? "&tsnow=" + originCallTimestamp : string.Empty;
                    uriWithMd5 = $"{uriWithMd5}{onHoldMediaIdStr}{originalCallTimestampStr}{originCallTimestampStr}&ar={Uri.EscapeDataString(arStr)}";
                }

                var response = await _restCallService.UploadFileAsync<string>(
                    uriWithMd5, 
                    new Dictionary<string, string>(), 
                    recordingFile.Path.Replace(".mp4", ".m4a"),
                    fileBytes, 
                    "Failed to upload recording file");

                var responseChecksum = response.StatusMsg;
                resp.IsSuccess = string.Equals(responseChecksum, fileMd5);
                resp.StatusCode = response.Status;
                if (resp.IsSuccess)
                {
                    _logService.Info("Cloud upload success " + recordingFile.LogPath);
                }
                else
                {
                    _logService.Error("Recording upload failure to DORBEDEX cloud for " + recordingFile.LogPath + ". Unable to match checksum value=" + responseChecksum + ".");
                }
            }
            catch (WebException e)
            {
                _logService.Error(e, $"Recording upload failure to DORBEDEX cloud for {recordingFile.LogPath} with error status={e.Status}.");
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Recording upload failure to DORBEDEX cloud for {recordingFile.LogPath}. Exception=\"{e}\".");
            }

            return resp;
        }

        /// <summary>
        /// When 25 uploads are counted or force is set, the batch is handled and the counter goes
        /// back to zero.
        /// </summary>
        private void SendArBatchLogAndResetCounter(bool force)
        {
            if (_arSplunkLogCounter >= _arSplunkLogBatch || force)
            {
                if (!_arSplunkLogs.HasProperties())
                    _arSplunkLogs.Info(Loggers.Splunk);
                _arSplunkLogCounter = 0;
            }
            // This runs whenever the counter is zero, not only after a batch. The first upload
            // after construction or after OnServiceStopped therefore also replaces the builder,
            // which holds no entries at that point.
            if (_arSplunkLogCounter == 0) 
            { 
                _arSplunkLogs = new LogEventBuilder(_logService); 
                _arSplunkLogs.Message("AR cloud upload Start Times ");
            }
        }

        /// <summary>
        /// Forces batch handling and a counter reset whatever the count, so a partial batch is not
        /// left waiting.
        /// </summary>
        public void OnServiceStopped() => SendArBatchLogAndResetCounter(true);
    }

    /// <summary>
    /// Outcome of one upload: IsSuccess is true only on a checksum match or a skipped item, and
    /// StatusCode stays 0 when no response arrived.
    /// </summary>
    public class CloudResponse
    {
        public bool IsSuccess { get; set; }

        public int StatusCode { get; set; }
    }
}
