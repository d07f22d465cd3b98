/*
 * Where a user's recordings are stored. The JSON form is CLOUD, LOCAL or the spaced string "CLOUD
 * AND LOCAL".
 */
namespace C9Automation.BackEndApis.Domain.User
{
  using System.Runtime.Serialization;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;

  [JsonConverter(typeof(StringEnumConverter))]
  public enum RecordingStorage
  {
    [EnumMember(Value = "CLOUD")]
    Cloud,

    [EnumMember(Value = "LOCAL")]
    Local,

    [EnumMember(Value = "CLOUD AND LOCAL")]
    CloudAndLocal
  }
}
