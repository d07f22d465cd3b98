/*
 * Describes a firm as a JSON body, mapping each field to its wire key through Newtonsoft.Json
 * attributes. It includes a nested recording-settings object and a separate
 * RegionalRecordingSettings class of per-region flags. Every member of FirmUpdateDto has no access
 * modifier and so is private. Newtonsoft.Json still reads and writes them because each carries
 * JsonProperty, so within the shown code their values can only come from deserialization or
 * reflection. Nullable types let a key missing from the JSON stay null instead of becoming 0 or
 * false.
 */
using C9Automation.BackEndApis.Domain.Dto.Connections;
using C9Automation.BackEndApis.Domain.User;
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.Domain.Firm
{
  /// <summary>
  /// Wire keys are not cased the same way: most are camelCase, the Provisioner keys start with a
  /// capital, and the retention unit keys end in capitals such as US and EMEA. When editing, keep
  /// the attribute strings exactly, not the property names.
  /// </summary>
  public class FirmUpdateDto
  {
    [JsonProperty("id")]
    long? Id { get; set; }

    [JsonProperty("name")]
    string Name { get; set; }

    [JsonProperty("street1")]
    string Street1 { get; set; }

    [JsonProperty("street2")]
    string Street2 { get; set; }

    [JsonProperty("city")]
    string City { get; set; }

    [JsonProperty("state")]
    string State { get; set; }

    [JsonProperty("zip")]
    string Zip { get; set; }

    [JsonProperty("ProvisionerFirstName")]
    string ProvisionerFirstName { get; set; }

    [JsonProperty("ProvisionerLastName")]
    string ProvisionerLastName { get; set; }

    [JsonProperty("ProvisionerEmail")]
    string ProvisionerEmail { get; set; }

    [JsonProperty("work")]
    string Work { get; set; }

    [JsonProperty("mobile")]
    string Mobile { get; set; }

    [JsonProperty("firmType")]
    int? FirmType { get; set; }

    [JsonProperty("svcAgmt")]
    int? SvcAgmt { get; set; }

    [JsonProperty("grArchive")]
    string GrArchive { get; set; }

    [JsonProperty("grReportEmail")]
    string GrReportEmail { get; set; }

    [JsonProperty("allowedIP")]
    string AllowedIp { get; set; }

    [JsonProperty("createdBy")]
    string CreatedBy { get; set; }

    [JsonProperty("createdOn")]
    DateTime? CreatedOn { get; set; }

    [JsonProperty("lastUpdated")]
    DateTime? LastUpdated { get; set; }

    [JsonProperty("country")]
    string Country { get; set; }

    [JsonProperty("firmCategoryId")]
    int? FirmCategoryId { get; set; }

    [JsonProperty("encryptRecordings")]
    int? EncryptRecordings { get; set; }

    [JsonProperty("encryption")]
    int? Encryption { get; set; }

    [JsonProperty("allowApiAuthTokens")]
    bool? AllowApiAuthTokens { get; set; }

    [JsonProperty("extended200PagesBB")]
    bool? Extended200PagesBb { get; set; }

    [JsonProperty("supportPartner")]
    bool? SupportPartner { get; set; }

    [JsonProperty("supportedFirmId")]
    long? SupportedFirmId { get; set; }

    [JsonProperty("cdtEnabled")]
    bool? CdtEnabled { get; set; }

    [JsonProperty("cdtConferenceType")]
    string CdtConferenceType { get; set; }

    [JsonProperty("offNetIntegrationEnabled")]
    bool? OffNetIntegrationEnabled { get; set; }

    [JsonProperty("recordingFailureDisable")]
    bool? RecordingFailureDisable { get; set; }

    [JsonProperty("enableConnectionApproval")]
    bool? EnableConnectionApproval { get; set; }

    [JsonProperty("enableRetentionPeriod")]
    bool? EnableRetentionPeriod { get; set; }

    /// <summary>
    /// Each regional retention period is an int paired with a separate unit string key below;
    /// nothing in this class ties the two together or validates them.
    /// </summary>
    [JsonProperty("retentionPeriodUs")]
    int? RetentionPeriodUs { get; set; }

    [JsonProperty("retentionPeriodEmea")]
    int? RetentionPeriodEmea { get; set; }

    [JsonProperty("retentionPeriodApac")]
    int? RetentionPeriodApac { get; set; }

    [JsonProperty("retentionPeriodAu")]
    int? RetentionPeriodAu { get; set; }

    [JsonProperty("retentionPeriodUnitUS")]
    string RetentionPeriodUnitUs { get; set; }

    [JsonProperty("retentionPeriodUnitEMEA")]
    string RetentionPeriodUnitEmea { get; set; }

    [JsonProperty("retentionPeriodUnitAPAC")]
    string RetentionPeriodUnitApac { get; set; }

    [JsonProperty("retentionPeriodUnitAU")]
    string RetentionPeriodUnitAu { get; set; }

    [JsonProperty("enableCdtEntranceTone")]
    bool? EnableCdtEntranceTone { get; set; }

    [JsonProperty("enableTrendsReports")]
    bool? EnableTrendsReports { get; set; }

    [JsonProperty("disableNeighborsForHandsets")]
    bool? DisableNeighborsForHandsets { get; set; }

    /// <summary>
    /// This member is typed FirmRecordingSettings, not the RegionalRecordingSettings class declared
    /// in this file, so the JSON under this key is read into that type.
    /// </summary>
    [JsonProperty("regionalRecordingSettings")]
    FirmRecordingSettings RegionalRecordingSettings { get; set; }

    [JsonProperty("encryptionKeyStrategyTypeId")]
    int? EncryptionKeyStrategyTypeId { get; set; }

  }

  /// <summary>
  /// JsonProperty is used without names, so each key is the C# property name as written, such as
  /// FirmId. FirmId and Enabled are not nullable and become 0 and false when absent, while the
  /// dates stay null.
  /// </summary>
  public class RegionalRecordingSettings
  {
    [JsonProperty]
    public long FirmId { get; set; }

    [JsonProperty]
    public VirtualCircuitType VirtualCircuitType { get; set; }

    [JsonProperty]
    public string RegionCode { get; set; }

    [JsonProperty]
    public bool Enabled { get; set; }

    [JsonProperty]
    public string CreatedBy { get; set; }

    [JsonProperty]
    public string UpdatedBy { get; set; }

    [JsonProperty]
    public DateTime? CreatedOn { get; set; }

    [JsonProperty]
    public DateTime? UpdatedOn { get; set; }
  }
}
