/*
 * Retention units in their plural JSON form, INDEFINITE, DAYS, MONTHS and YEARS. They are kept
 * apart from the singular values of RetentionPeriodUnits.
 */
namespace C9Automation.BackEndApis.Domain.User
{
  using System.Runtime.Serialization;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;

  [JsonConverter(typeof(StringEnumConverter))]
  public enum RetentionPeriodUnitsString
  {
    [EnumMember(Value = @"INDEFINITE")]
    Indefinite,

    [EnumMember(Value = @"DAYS")]
    Days,

    [EnumMember(Value = @"MONTHS")]
    Months,

    [EnumMember(Value = @"YEARS")]
    Years
  }
}
