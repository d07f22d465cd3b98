/*
 * Wraps a search result of hoot connections with their users, together with a total count, a
 * scroll id string and a top-level recording option id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class NonMulticastHootConnectionsSearchView
    {
        [JsonProperty("recordingOptionId")]
        public int? RecordingOptionId { get; set; }

        [JsonProperty("total")]
        public long? Total { get; set; }

        /// <summary>
        /// Null when the key is absent; an empty JSON array gives an empty list.
        /// </summary>
        [JsonProperty("connectionDetails")]
        public List<NonMulticastHootConnectionAndUsers> ConnectionDetails { get; set; }

        [JsonProperty("scrollId")]
        public string ScrollId { get; set; }
    }
}
