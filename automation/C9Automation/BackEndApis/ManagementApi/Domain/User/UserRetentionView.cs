/*
 * Retention period and unit as read for a user; it matches RetentionPolicyDto without the
 * applyHistorically flag.
 */
using C9Automation.BackEndApis.Domain.User;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class UserRetentionView
    {
        [JsonProperty("retentionPeriod")]
        public int? RetentionPeriod { get; set; }
    
        [JsonProperty("retentionPeriodUnit")]
        public RetentionPeriodUnitsString? RetentionPeriodUnit { get; set; }
    }
}
