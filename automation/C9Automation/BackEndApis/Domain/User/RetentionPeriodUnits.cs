/*
 * Retention units for user settings, sent as the upper-case singular strings NONE, DAY, MONTH and
 * YEAR. The plural set is in RetentionPeriodUnitsString.
 */
namespace C9Automation.BackEndApis.Domain.User
{
  using System.Runtime.Serialization;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;

  [JsonConverter(typeof(StringEnumConverter))]
  public enum RetentionPeriodUnits
  {
    [EnumMember(Value = @"NONE")]
    None,

    [EnumMember(Value = @"DAY")]
    Day,

    [EnumMember(Value = @"MONTH")]
    Month,

    [EnumMember(Value = @"YEAR")]
    Year
  }
}
