/*
 * Dial tone product settings for a user, written to JSON as FEATUREDISABLED, CLOUDDIALTONE or
 * CLICKTOCALL instead of the C# member names.
 */
namespace C9Automation.BackEndApis.Domain.User
{
  using System.Runtime.Serialization;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;

  [JsonConverter(typeof(StringEnumConverter))]
  public enum DialToneProducts
  {
    [EnumMember(Value = @"FEATUREDISABLED")]
    FeatureDisabled,

    [EnumMember(Value = @"CLOUDDIALTONE")]
    CloudDialTone,

    [EnumMember(Value = @"CLICKTOCALL")]
    ClickToCall
  }
}
