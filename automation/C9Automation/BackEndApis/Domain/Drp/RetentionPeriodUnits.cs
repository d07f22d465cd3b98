/*
 * Upper-case retention period units: none, day, month and year.
 */
namespace C9Automation.BackEndApis.Domain.Drp
{
  public enum RetentionPeriodUnits
  {
    NONE,

    DAY,

    MONTH,

    YEAR
  }
}
