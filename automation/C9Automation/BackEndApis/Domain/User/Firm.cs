/*
 * Firm account record exchanged with the back end as JSON, covering address, contacts, billing
 * details, recording encryption, per-region retention periods and feature switches. Each
 * JsonProperty string pins the property to the server's exact key. Renaming a C# property
 * therefore leaves the wire format alone, but editing a key string changes it. Most fields are
 * nullable, so absent keys read as null; a few ints are not. Regional recording settings nest a
 * FirmRecordingSettings object, which brings in the cached metadata fields.
 */
using System;
using C9Automation.BackEndApis.Domain.Firm;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.User
{
    public class Firm
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("street1")]
        public string Street1 { get; set; }

        [JsonProperty("street2")]
        public string Street2 { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("zip")]
        public string Zip { get; set; }

        [JsonProperty("provisionerFirstName")]
        public string ProvisionerFirstName { get; set; }

        [JsonProperty("provisionerLastName")]
        public string ProvisionerLastName { get; set; }

        [JsonProperty("provisionerEmail")]
        public string ProvisionerEmail { get; set; }

        [JsonProperty("work")]
        public string Work { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// Firm type and service agreement arrive as nullable int codes, and the class defines no
        /// mapping for their values.
        /// </summary>
        [JsonProperty("firmType")]
        public int? FirmType { get; set; }

        [JsonProperty("svcAgmt")]
        public int? SvcAgmt { get; set; }

        [JsonProperty("billFirst")]
        public string BillFirst { get; set; }

        [JsonProperty("billLast")]
        public string BillLast { get; set; }

        [JsonProperty("billEmail")]
        public string BillEmail { get; set; }

        [JsonProperty("billWork")]
        public string BillWork { get; set; }

        [JsonProperty("billMobile")]
        public string BillMobile { get; set; }

        [JsonProperty("billStreet2")]
        public string BillStreet2 { get; set; }

        [JsonProperty("billCity")]
        public string BillCity { get; set; }

        [JsonProperty("billState")]
        public string BillState { get; set; }

        [JsonProperty("billZip")]
        public string BillZip { get; set; }

        [JsonProperty("grArchive")]
        public string GrArchive { get; set; }

        [JsonProperty("grReportEmail")]
        public string GrReportEmail { get; set; }

        /// <summary>
        /// Callers use the property name AallowedIp, but the JSON key is still allowedIP, the same
        /// key the User class uses.
        /// </summary>
        [JsonProperty("allowedIP")]
        public string AallowedIp { get; set; }

        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }

        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("billCountry")]
        public string BillCountry { get; set; }

        /// <summary>
        /// FirmCategoryId, EncryptRecordings and Encryption are plain ints. A missing key
        /// deserializes to 0, which cannot be told apart from a sent 0, and a Firm created in code
        /// holds 0 here until set.
        /// </summary>
        [JsonProperty("firmCategoryId")]
        public int FirmCategoryId { get; set; }

        [JsonProperty("encryptRecordings")]
        public int EncryptRecordings { get; set; }

        [JsonProperty("encryption")]
        public int Encryption { get; set; }

        [JsonProperty("allowApiAuthTokens")]
        public bool? AllowApiAuthTokens { get; set; }

        /// <summary>
        /// The JSON key uses uppercase BB while the property is Extended200PagesBb; the key string,
        /// not the property name, must match the server.
        /// </summary>
        [JsonProperty("extended200PagesBB")]
        public bool? Extended200PagesBb { get; set; }

        [JsonProperty("supportedFirmId")]
        public long? SupportedFirmId { get; set; }

        [JsonProperty("supportPartner")]
        public bool? SupportPartner { get; set; }

        [JsonProperty("cdtEnabled")]
        public bool? CdtEnabled { get; set; }

        [JsonProperty("cdtConferenceType")]
        public string CdtConferenceType { get; set; }

        [JsonProperty("offNetIntegrationEnabled")]
        public bool? OffNetIntegrationEnabled { get; set; }

        [JsonProperty("recordingFailureDisable")]
        public bool? RecordingFailureDisable { get; set; }

        [JsonProperty("enableConnectionApproval")]
        public bool? EnableConnectionApproval { get; set; }

        [JsonProperty("enableRetentionPeriod")]
        public bool? EnableRetentionPeriod { get; set; }

        /// <summary>
        /// Retention comes as four parallel region groups: US, EMEA, APAC and AU. Each has a string
        /// unit key here and a nullable int count key below, so adding a region needs both.
        /// </summary>
        [JsonProperty("retentionPeriodUnitUS")]
        public string RetentionPeriodUnitUs { get; set; }

        [JsonProperty("retentionPeriodUnitEMEA")]
        public string RetentionPeriodUnitEmea { get; set; }

        [JsonProperty("retentionPeriodUnitAPAC")]
        public string RetentionPeriodUnitApac { get; set; }

        [JsonProperty("retentionPeriodUnitAU")]
        public string RetentionPeriodUnitAu { get; set; }

        /// <summary>
        /// Counts are nullable, so a region left unset reads as null rather than 0.
        /// </summary>
        [JsonProperty("retentionPeriodUS")]
        public int? RetentionPeriodUs { get; set; }

        [JsonProperty("retentionPeriodEMEA")]
        public int? RetentionPeriodEmea { get; set; }

        [JsonProperty("retentionPeriodAPAC")]
        public int? RetentionPeriodApac { get; set; }

        [JsonProperty("retentionPeriodAU")]
        public int? RetentionPeriodAu { get; set; }

        /// <summary>
        /// Firm does not derive from CachedMetaData, so this is its only transaction id field.
        /// </summary>
        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }

        [JsonProperty("enableCdtEntranceTone")]
        public bool? EnableCdtEntranceTone { get; set; }

        /// <summary>
        /// Nests a FirmRecordingSettings, so firm JSON may carry per-region recording lists plus
        /// the cache metadata keys that type inherits.
        /// </summary>
        [JsonProperty("regionalRecordingSettings")]
        public FirmRecordingSettings RegionalRecordingSettings { get; set; }

        [JsonProperty("enableNPSSurvey")]
        public bool? EnableNpsSurvey { get; set; }

        [JsonProperty("enableTrendsReports")]
        public bool? EnableTrendsReports { get; set; }

        [JsonProperty("disableNeighborsForHandsets")]
        public bool? DisableNeighborsForHandsets { get; set; }

        [JsonProperty("encryptionKeyStrategyTypeId")]
        public int? EncryptionKeyStrategyTypeId { get; set; }
    }
}
