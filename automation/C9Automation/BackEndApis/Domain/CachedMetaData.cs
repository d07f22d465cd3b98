/*
 * Holds metadata about where a cached response came from and which service cached it. Derived
 * classes inherit it, so their JSON objects carry these fields alongside their own.
 */
using System;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain
{
    public class CachedMetaData
    {
        /// <summary>
        /// With no name given, the JSON key is the property name as written, unlike the camelCase
        /// keys in the derived classes.
        /// </summary>
        [JsonProperty]
        public string OriginalRequestServiceName { get; set; }

        [JsonProperty]
        public int OriginalRequestServicePort { get; set; }

        [JsonProperty]
        public string OriginalRequestServiceUri { get; set; }

        [JsonProperty]
        public string OriginalRequestServiceMethod { get; set; }

        [JsonProperty]
        public DateTime? CachedDateUtc { get; set; }

        [JsonProperty]
        public string CachedByServiceName { get; set; }

        [JsonProperty]
        public string CachedByServiceVersion { get; set; }

        [JsonProperty]
        public string CachedByRequestUrl { get; set; }

        [JsonProperty]
        public string ApplicationTransactionId { get; set; }
    }
}
