/*
 * Region record with name, codes, coordinates and status. It inherits the cache metadata fields,
 * so one JSON object carries both the camelCase region keys and the base class's PascalCase keys.
 */
using System;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain
{
    public class RegionMetadata : CachedMetaData
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("regionName")]
        public string RegionName { get; set; }

        [JsonProperty("regionCode")]
        public string RegionCode { get; set; }

        [JsonProperty("regionIsoAlpha2")]
        public string RegionIsoAlpha2 { get; set; }

        /// <summary>
        /// Coordinates stay strings as received, so any numeric use must parse them.
        /// </summary>
        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        [JsonProperty("active")]
        public bool? Active { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }
    }
}
