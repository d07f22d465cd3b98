/*
 * Connection types whose JSON form is a short code instead of the member name, because
 * StringEnumConverter writes the EnumMember value. For example, RingDown is written as "sVC".
 */
namespace C9Automation.BackEndApis.Domain.Dto.Connections
{
  using System.Runtime.Serialization;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;

  [JsonConverter(typeof(StringEnumConverter))]
  public enum VirtualCircuitType
  {
    [EnumMember(Value = "sDt")]
    DialTone,

    [EnumMember(Value = "sVC")]
    RingDown,

    [EnumMember(Value = "sPK")]
    ShoutDown,

    [EnumMember(Value = "iCM")]
    Intercom,

    [EnumMember(Value = "hoot")]
    LargeHoot,

    [EnumMember(Value = "cDt")]
    CloudDialTone,

    [EnumMember(Value = "tv")]
    TvAudio
  }
}
