/*
 * Hoot SfuMode options, serialized as REGIONAL, GEOIP or PROBE through their EnumMember values
 * instead of the member names.
 */
namespace C9Automation.BackEndApis.Domain.Hoot
{
  using System.Runtime.Serialization;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;

  [JsonConverter(typeof(StringEnumConverter))]
  public enum SfuMode
  {
    [EnumMember(Value = @"REGIONAL")]
    Regional,

    [EnumMember(Value = @"GEOIP")]
    GlobalGeoIp,

    [EnumMember(Value = @"PROBE")]
    GlobalProbing
  }
}
