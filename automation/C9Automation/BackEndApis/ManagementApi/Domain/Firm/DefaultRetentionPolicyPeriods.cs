/*
 * Gives a retention period and its unit for each of four regions. The region classes are empty
 * subclasses of BaseRetentionPolicy, so they share its two fields and differ only by type.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Firm
{
    public class BaseRetentionPolicy
    {
        [JsonProperty]
        public int? RetentionPeriod { get; set; }

        [JsonProperty]
        public string RetentionPeriodUnits { get; set; }
    }

    public class DefaultRetentionPolicyPeriods
    {
        [JsonProperty]
        public ApacSingapore ApacSingapore { get; set; }

        [JsonProperty]
        public ApacSydney ApacSydney { get; set; }

        [JsonProperty]
        public Emea Emea { get; set; }

        /// <summary>
        /// The attribute gives no name, so the key is the property name Aamer, not the class name
        /// Amer.
        /// </summary>
        [JsonProperty]
        public Amer Aamer { get; set; }
    }

    public class ApacSingapore : BaseRetentionPolicy { }

    public class ApacSydney : BaseRetentionPolicy { }

    public class Emea : BaseRetentionPolicy { }

    public class Amer : BaseRetentionPolicy { }
}
