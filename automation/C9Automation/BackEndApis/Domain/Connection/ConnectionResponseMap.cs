/*
 * Flattens a connection response into ids, a listen-only flag, two ConnectionGroupInfo objects for
 * the near and far end, timestamps and an approval status.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class ConnectionResponseMap
    {
        /// <summary>
        /// Read as long, wider than the int vcId used by the search and intercom types.
        /// </summary>
        [JsonProperty("vcId")]
        public long? VcId { get; set; }

        [JsonProperty("c9RefNum")]
        public string C9RefNum { get; set; }

        [JsonProperty("listenOnly")]
        public bool? ListenOnly { get; set; }

        [JsonProperty("nearEnd")]
        public ConnectionGroupInfo NearEnd { get; set; }

        [JsonProperty("farEnd")]
        public ConnectionGroupInfo FarEnd { get; set; }

        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }

        /// <summary>
        /// A plain string, so any status text is accepted without an enum check.
        /// </summary>
        [JsonProperty("approvalStatus")]
        public string ApprovalStatus { get; set; }

        [JsonProperty("recordingOptionId")]
        public int? RecordingOptionId { get; set; }
    }
}
