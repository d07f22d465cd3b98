using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.Domain.Role
{
  /// <summary>
  /// Represents a role in the system
  /// Example:
  ///{ 
  ///    "id": 1,
  ///    "firmId": 605,
  ///    "description": "",
  ///    "createdBy": "n/a",
  ///    "mutable": false,
  ///    "internal": true,
  ///    "lastUpdated": "2013-04-19T05:05:24.603",
  ///    "version": "\u00220001-01-01T00:00:00\u0022"
  /// }
  /// </summary>
  public class Role : CachedMetaData
  {
    /// <summary>
    /// The documented payload also has a "version" key with no matching member here. Newtonsoft
    /// skips it on read, and it is never written back.
    /// </summary>
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("firmId")]
    public long? FirmId { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("createdBy")]
    public string CreatedBy { get; set; }

    [JsonProperty("mutable")]
    public bool? Mutable { get; set; }

    [JsonProperty("internal")]
    public bool? Internal { get; set; }

    /// <summary>
    /// A timestamp without an offset is read as DateTimeKind.Unspecified, so compare it with care
    /// against local or UTC times.
    /// </summary>
    [JsonProperty("lastUpdated")]
    public DateTime? LastUpdated { get; set; }
  }
}
