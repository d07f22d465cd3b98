/*
 * Retention setting attached to a deleted user: a period count, its unit, and when it was last
 * updated.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using C9Automation.BackEndApis.Domain.User;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class DeletedUserRetentionPeriodView
    {
        [JsonProperty("retentionPeriod")]
        public int? RetentionPeriod { get; set; }

        /// <summary>
        /// StringEnumConverter reads and writes the unit as the enum member's name rather than its
        /// number.
        /// </summary>
        [JsonProperty("retentionPeriodUnit")]
        [JsonConverter(typeof(StringEnumConverter))]
        public RetentionPeriodUnits? RetentionPeriodUnit { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }
    }

}
