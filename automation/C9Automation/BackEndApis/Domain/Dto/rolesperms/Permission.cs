/*
 * Pairs a uri with a list of field names for JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Dto.rolesperms
{
    public class Permission
    {
        [JsonProperty("uri")]
        public string Uri { get; set; }

        /// <summary>
        /// This property is private, yet its JsonProperty attribute makes Json.NET read and write
        /// it; no other class can reach it.
        /// </summary>
        [JsonProperty("fields")]
        private List<string> Fields { get; set; }
    }
}
