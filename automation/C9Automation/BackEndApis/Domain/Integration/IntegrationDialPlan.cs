/*
 * Maps an integration dial plan record to JSON keys through public fields rather than properties,
 * which Newtonsoft.Json binds the same way; every field is nullable, so absent keys stay null.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.Domain.Integration
{
  public class IntegrationDialPlan : CachedMetaData
  {
    [JsonProperty("id")]
    public int? Id;

    [JsonProperty("userId")]
    public int? UserId;

    [JsonProperty("firmId")]
    public long? FirmId;

    [JsonProperty("regionId")]
    public long? RegionId;

    [JsonProperty("dialPlan")]
    public string DialPlan;

    [JsonProperty("systemTypeId")]
    public int? SystemTypeId;

    [JsonProperty("enabled")]
    public bool? Enabled;

    [JsonProperty("createdOn")]
    public DateTime? CreatedOn;

    [JsonProperty("lastUpdatedOn")]
    public DateTime? LastUpdatedOn;

    [JsonProperty("sbcAddress")]
    public string SbcAddress;

  }
}
