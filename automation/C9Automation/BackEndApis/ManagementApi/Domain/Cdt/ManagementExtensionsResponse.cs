/*
 * Top-level body of the extensions reply: a version string plus the dial-tone settings object.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Cdt
{
    public class ManagementExtensionsResponse
    {
        [JsonProperty("version")]
        public String Version { get; set; }

        [JsonProperty("cdtSettings")]
        public CdtSettings CdtSettings { get; set; }
    }
}
