/*
 * Retention period and unit for a user, plus an applyHistorically flag. All three are nullable, so
 * unset values stay null, and the unit uses the singular key retentionPeriodUnit.
 */
using C9Automation.BackEndApis.Domain.User;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class RetentionPolicyDto
    {
        [JsonProperty("retentionPeriod")]
        public int? RetentionPeriod { get; set; }
    
        [JsonProperty("retentionPeriodUnit")]
        public RetentionPeriodUnitsString? RetentionPeriodUnit { get; set; }
        
        [JsonProperty("applyHistorically")]
        public bool? ApplyHistorically { get; set; }
    }
}
