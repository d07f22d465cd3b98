/*
 * Management API connection types. StringEnumConverter writes each one as its upper-case
 * EnumMember string, for example LargeHoot as LARGEHOOT. These differ from the short codes
 * VirtualCircuitType uses for the same kinds.
 */
namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
  using System.Runtime.Serialization;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;

  [JsonConverter(typeof(StringEnumConverter))]
  public enum ConnectionType
  {
    [EnumMember(Value = @"DIALTONE")]
    DialTone,

    [EnumMember(Value = @"RINGDOWN")]
    RingDown,

    [EnumMember(Value = @"SHOUTDOWN")]
    ShoutDown,

    [EnumMember(Value = @"INTERCOM")]
    Intercom,

    [EnumMember(Value = @"LARGEHOOT")]
    LargeHoot,

    [EnumMember(Value = @"CLOUDDIALTONE")]
    CloudDialTone,

    [EnumMember(Value = @"TVAUDIO")]
    TvAudio
  }
}
