/*
 * Deserialization target for one user search result, bundling the user with its firm, role, hoots
 * configuration, preference sections, dial plan data and document metadata. Each public field is
 * bound to the JSON key named in its JsonProperty attribute. Renaming a field in C# leaves the
 * wire format unchanged, while changing an attribute string breaks that mapping.
 */
using Newtonsoft.Json;
using C9Automation.BackEndApis.Domain;
using C9Automation.BackEndApis.Domain.Hoot;
using C9Automation.BackEndApis.Domain.Integration;
using C9Automation.BackEndApis.Domain.Role;
using C9Automation.BackEndApis.Domain.ThirdParty;
using C9Automation.BackEndApis.Domain.User;
using C9Automation.BackEndApis.Domain.User.UserPrefComponent;

namespace C9Automation.BackEndApis.View.User
{
    using User = global::C9Automation.BackEndApis.Domain.User.User;

    public class UserSearchServiceView
    {
        /// <summary>
        /// User means the domain type through the alias above, because inside the View.User
        /// namespace the bare name would bind to that namespace.
        /// </summary>
        [JsonProperty("user")]
        public User User;

        [JsonProperty("firm")]
        public Firm Firm;

        [JsonProperty("role")]
        public Role Role;

        [JsonProperty("userHootsConfiguration")]
        public UserHootsConfiguration UserHootsConfiguration;
        
        [JsonProperty("userPreferenceGeneral")]
        public General UserPreferenceGeneral;

        [JsonProperty("userPreferenceCallAnalytics")]
        public CallAnalytics UserPreferenceCallAnalytics;

        [JsonProperty("userPreferenceAudioSpkr")]
        public AudioSpkr UserPreferenceAudioSpkr;

        [JsonProperty("userPreferenceMisc")]
        public Misc UserPreferenceMisc;

        [JsonProperty("cloudhubVersion")]
        public string CloudhubVersion;

        [JsonProperty("userFullName")]
        public string UserFullName;

        [JsonProperty("integrationDialPlan")]
        public IntegrationDialPlan IntegrationDialPlan;

        [JsonProperty("integrationDialPlanRegion")]
        public RegionMetadata IntegrationDialPlanRegion;

        [JsonProperty("systemType")]
        public SystemType SystemType;

        /// <summary>
        /// Nullable, so a missing or null key stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("documentChangedEpochMillis")]
        public long? DocumentChangedEpochMillis;

        /// <summary>
        /// The wire key keeps its upper-case ES while the field name does not; only the attribute
        /// string matters for binding.
        /// </summary>
        [JsonProperty("documentUpsertIntoLocalESEpochMillis")]
        public long? DocumentUpsertIntoLocalEsEpochMillis;

        [JsonProperty("documentCreatorServiceName")]
        public string DocumentCreatorServiceName;

        [JsonProperty("documentCreatorServiceVersion")]
        public string DocumentCreatorServiceVersion;
        
        [JsonProperty("documentCreatorRequestUrl")]
        public string DocumentCreatorRequestUrl;
        
        [JsonProperty("applicationTransactionId")]
        public string ApplicationTransactionId;
    }
}
