/*
 * Flat read model of one connection. The C# names differ from the JSON keys: connectionNumber
 * lands in C9RefNum, connectionId in VcId and connectionType in VcType.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class ConnectionView
    {
        [JsonProperty("connectionNumber")]
        public string C9RefNum { get; set; }

        /// <summary>
        /// The id is an int here, while VirtualCircuitConnection reads the same key as a long.
        /// </summary>
        [JsonProperty("connectionId")]
        public int? VcId { get; set; }

        [JsonProperty("connectionType")]
        public string VcType { get; set; }

        [JsonProperty("nearEnd")]
        public NearEndView NearEnd { get; set; }

        [JsonProperty("farEnd")]
        public FarEndView FarEnd { get; set; }

        [JsonProperty("recordConnection")]
        public String RecordConnection { get; set; }

        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }
    }
}
