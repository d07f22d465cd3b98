/*
 * Full user account record exchanged as JSON: identity and contact details, login history,
 * billing, address, feature switches, security settings, and nested hoot and retention
 * configuration. Every property is nullable or a reference type, so a partial payload deserializes
 * with unset fields left null. Each JsonProperty string fixes the wire key, which must stay in
 * step with the server even where the C# name differs in casing.
 */
using System;
using System.Collections.Generic;
using C9Automation.BackEndApis.Domain.Drp;
using C9Automation.BackEndApis.Domain.Hoot;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.User
{
    public class User
    {
        /// <summary>
        /// Products come as a list of UserProductType. The list is null when the key is absent and
        /// empty when the server sends an empty array.
        /// </summary>
        [JsonProperty("userProducts")]
        public List<UserProductType> UserProducts { get; set; }

        [JsonProperty("id")]
        public int? Id { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// The JSON key is userName with a capital N, unlike ChangePasswordDto and
        /// TraderLoginSession, whose Username keys follow the property name.
        /// </summary>
        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("work")]
        public string Work { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("ssoUserName")]
        public string SsoUserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// Several settings, such as chgPwd, authProv, authRec, billable and ordReq, are nullable
        /// ints rather than bools, and the class gives no meaning to their values.
        /// </summary>
        [JsonProperty("chgPwd")]
        public int? ChgPwd { get; set; }

        [JsonProperty("firmId")]
        public long? FirmId { get; set; }

        [JsonProperty("loginTimeout")]
        public int? LoginTimeout { get; set; }

        [JsonProperty("lastLoginTime")]
        public DateTime? LastLoginTime { get; set; }

        [JsonProperty("lastLoginNotes")]
        public string LastLoginNotes { get; set; }

        [JsonProperty("lastLoginVdiType")]
        public string LastLoginVdiType { get; set; }

        [JsonProperty("lastLoginVdiVersion")]
        public string LastLoginVdiVersion { get; set; }

        [JsonProperty("authProv")]
        public int? AuthProv { get; set; }

        [JsonProperty("authRec")]
        public int? AuthRec { get; set; }

        [JsonProperty("billable")]
        public int? Billable { get; set; }

        [JsonProperty("ordReq")]
        public int? OrdReq { get; set; }

        [JsonProperty("userNotes")]
        public string UserNotes { get; set; }

        /// <summary>
        /// The key is restrictByIP while the property ends in Ip; allowedIP below follows the same
        /// pattern.
        /// </summary>
        [JsonProperty("restrictByIP")]
        public int? RestrictByIp { get; set; }

        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }

        [JsonProperty("billingTypeId")]
        public int? BillingTypeId { get; set; }

        [JsonProperty("billStart")]
        public DateTime? BillStart { get; set; }

        [JsonProperty("billStop")]
        public DateTime? BillStop { get; set; }

        [JsonProperty("salesPerson")]
        public string SalesPerson { get; set; }

        [JsonProperty("salesPerson2")]
        public string SalesPerson2 { get; set; }

        [JsonProperty("itContact")]
        public int? ItContact { get; set; }

        [JsonProperty("nonTradePos")]
        public int? NonTradePos { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }

        [JsonProperty("street1")]
        public string Street1 { get; set; }

        [JsonProperty("street2")]
        public string Street2 { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("zip")]
        public string Zip { get; set; }

        [JsonProperty("transcriptionEnabled")]
        public bool? TranscriptionEnabled { get; set; }

        [JsonProperty("speechRecognitionEnabled")]
        public bool? SpeechRecognitionEnabled { get; set; }

        [JsonProperty("migrateButtonBoard")]
        public bool? MigrateButtonBoard { get; set; }

        [JsonProperty("dynamicIntercomEnabled")]
        public bool? DynamicIntercomEnabled { get; set; }

        /// <summary>
        /// Ids mix types: id and systemId are int, while firmId, dialPlanId, billingFirmID and
        /// roleId are long.
        /// </summary>
        [JsonProperty("dialPlanId")]
        public long? DialPlanId { get; set; }

        /// <summary>
        /// The key ends in uppercase ID though the property is BillingFirmId, and serialization
        /// writes exactly billingFirmID.
        /// </summary>
        [JsonProperty("billingFirmID")]
        public long? BillingFirmId { get; set; }

        [JsonProperty("encryptionKeyId")]
        public string EncryptionKeyId { get; set; }

        [JsonProperty("encryptionSecret")]
        public string EncryptionSecret { get; set; }

        [JsonProperty("privilege")]
        public string Privilege { get; set; }

        [JsonProperty("roleId")]
        public long? RoleId { get; set; }

        [JsonProperty("tfEnable")]
        public bool? TfEnable { get; set; }

        [JsonProperty("tfValue")]
        public string TfValue { get; set; }

        [JsonProperty("tfTimestamp")]
        public DateTime? TfTimestamp { get; set; }

        /// <summary>
        /// The MFA type is carried here as a plain string, not as the MfaType class with its code
        /// and description.
        /// </summary>
        [JsonProperty("mfaType")]
        public string MfaType { get; set; }

        [JsonProperty("allowedIP")]
        public string AllowedIp { get; set; }

        [JsonProperty("activityAnalyzer")]
        public bool? ActivityAnalyzer { get; set; }

        [JsonProperty("enabled")]
        public bool? Enabled { get; set; }

        [JsonProperty("systemId")]
        public int? SystemId { get; set; }

        [JsonProperty("logLevel")]
        public int? LogLevel { get; set; }

        /// <summary>
        /// Nested hoot configuration object; it is null when the key is missing, so callers must
        /// check before reading its members.
        /// </summary>
        [JsonProperty("userHootsConfiguration")]
        public UserHootsConfiguration UserHootsConfiguration { get; set; }

        /// <summary>
        /// Uses the same RetentionPeriodView type as DeletedUser, so retention data reads the same
        /// way from live and deleted user records.
        /// </summary>
        [JsonProperty("retentionPeriodView")]
        public RetentionPeriodView RetentionPeriodView { get; set; }

        [JsonProperty("visibleExternal")]
        public bool? VisibleExternal { get; set; }

        [JsonProperty("directoryId")]
        public string DirectoryId { get; set; }

        [JsonProperty("transcriptionModelContributor")]
        public bool? TranscriptionModelContributor { get; set; }

        /// <summary>
        /// Under default serializer settings, a null flag is written as JSON null rather than
        /// omitted.
        /// </summary>
        [JsonProperty("skipEmailValidation")]
        public bool? SkipEmailValidation { get; set; }
    }
}
