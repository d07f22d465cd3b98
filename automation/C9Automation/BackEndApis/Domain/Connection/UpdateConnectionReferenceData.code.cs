/*
 * Carries the payload for updating a connection's reference data. Apart from the strings and the
 * dictionary, every field is a non-nullable value type. Under default settings, serializing it
 * therefore writes 0 or false for anything left unset instead of omitting it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class UpdateConnectionReferenceData
    {
        [JsonProperty("connectionId")]
        public int ConnectionId { get; set; }
        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; set; }
        [JsonProperty("groupId")]
        public long GroupId { get; set; }
        [JsonProperty("sfu")]
        public bool Sfu { get; set; }
        [JsonProperty("maxUsers")]
        public int MaxUsers { get; set; }
        [JsonProperty("categoryId")]
        public int CategoryId { get; set; }
        [JsonProperty("legacyId")]
        public string LegacyId { get; set; }
        [JsonProperty("circuitId")]
        public string CircuitId { get; set; }
        [JsonProperty("listenOnly")]
        public bool ListenOnly { get; set; }
        [JsonProperty("globalMuteExcluded")]
        public bool GlobalMuteExcluded { get; set; }
        [JsonProperty("recordingOptionId")]
        public int RecordingOptionId { get; set; }
        /// <summary>
        /// Serialized as a JSON object whose property names are the dictionary keys, each mapped to
        /// an integer.
        /// </summary>
        [JsonProperty("maxSfuUsersPerRegion")]
        public Dictionary<string, int> MaxSfuUsersPerRegion { get; set; }
    }
}
