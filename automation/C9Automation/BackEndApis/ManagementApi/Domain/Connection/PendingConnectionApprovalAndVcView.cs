/*
 * One pending connection request in a pending-requests reply: who asked, for which connection by
 * number and id, whether the near end started it, and when.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class PendingConnectionApprovalAndVcView
    {
        [JsonProperty("requestId")]
        public int? RequestId { get; set; }

        [JsonProperty("requestingUserId")]
        public int? RequestingUserId { get; set; }

        [JsonProperty("connectionNumber")]
        public string ConnectionNumber { get; set; }

        [JsonProperty("connectionId")]
        public int? ConnectionId { get; set; }

        /// <summary>
        /// Null means the key was absent, which is separate from an explicit false.
        /// </summary>
        [JsonProperty("nearEndOriginated")]
        public bool? NearEndOriginated { get; set; }

        /// <summary>
        /// Newtonsoft parses date text into this DateTime?, and a JSON null leaves it null.
        /// </summary>
        [JsonProperty("requestDateTime")]
        public DateTime? RequestDateTime { get; set; }
    }
}
