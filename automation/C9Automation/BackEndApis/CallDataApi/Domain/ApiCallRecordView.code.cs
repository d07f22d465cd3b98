/*
 * Describes one call record as read from the call data API. CallRecordsPage holds a list of these,
 * and the client's searches read them back through CallRecordsPageV11. Each property carries a
 * bare [JsonProperty], so its JSON name is the C# property name unless the serializer's contract
 * resolver renames it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.CallDataApi.Domain
{
    /// <summary>
    /// The near-end and far-end view types are type parameters, so one record shape serves both
    /// view versions. CallRecordsPageV11 binds them to NearEndViewV11 and FarEndViewV11.
    /// </summary>
    public class ApiCallRecordView<TN, TF> where TN : NearEndView where TF : FarEndView
    {
        [JsonProperty]
        public RecordType? CallType { get; set; }

        [JsonProperty]
        public ExportType? RequestedExportType { get; set; }

        [JsonProperty]
        public string CallState { get; set; }

        [JsonProperty]
        public DateTime? StartTime { get; set; }

        [JsonProperty]
        public string StartAction { get; set; }

        [JsonProperty]
        public DateTime? StopTime { get; set; }

        [JsonProperty]
        public string StopReason { get; set; }

        [JsonProperty]
        public int? Duration { get; set; }

        [JsonProperty]
        public string UniversalCallId { get; set; }

        [JsonProperty]
        public DateTime? CallDetailRecordCreateTime { get; set; }

        [JsonProperty]
        public float? CallQualityScore { get; set; }

        [JsonProperty]
        public int? ConnectionId { get; set; }

        [JsonProperty]
        public string ButtonName { get; set; }

        [JsonProperty]
        public string AudioInterface { get; set; }

        [JsonProperty]
        public string C9CircuitReference { get; set; }

        [JsonProperty]
        public int? CircuitId { get; set; }

        [JsonProperty]
        public RecordingFileView RecordingFile { get; set; }

        [JsonProperty]
        public TranscriptionFileView TranscriptionFile { get; set; }

        [JsonProperty]
        public TN NearEnd { get; set; }

        [JsonProperty]
        public TF FarEnd { get; set; }

        [JsonProperty]
        public string UniqueCallId { get; set; }
        
        /// <summary>
        /// Unlike the other timestamps, ExpiresOn is non-nullable. A record without it keeps
        /// default(DateTime), and a JSON null here makes deserialization fail.
        /// </summary>
        [JsonProperty]
        public DateTime ExpiresOn { get; set; }

        [JsonProperty]
        public System.Collections.Generic.List<string> DialedInUsers { get; set; }
        
        [JsonProperty]
        public bool? AudioDeviceFailure { get; set; }
    }
}
