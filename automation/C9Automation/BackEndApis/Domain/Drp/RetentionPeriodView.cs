/*
 * Holds a retention setting as a number plus a RetentionPeriodUnits unit, along with an enabled
 * flag and a last update time. The number has no meaning without its unit.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.Domain.Drp
{
    public class RetentionPeriodView
    {
        [JsonProperty("retentionPeriod")]
        public int? RetentionPeriod { get; set; }

        [JsonProperty("retentionPeriodUnit")]
        public RetentionPeriodUnits? RetentionPeriodUnit { get; set; }

        [JsonProperty("enabled")]
        public bool? Enabled { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }
    }
}
