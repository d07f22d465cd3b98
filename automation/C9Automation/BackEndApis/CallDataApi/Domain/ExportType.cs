/*
 * Three call-data enums: export format, record type and region.
 */
namespace C9Automation.BackEndApis.CallDataApi.Domain
{
  public enum ExportType
  {
    Standard,

    Enhanced
  }

  public enum RecordType
  {
    Shoutdown,

    Ringdown,

    DialTone,

    Intercom,

    Hoot,
    /// <summary>
    /// LargeHoot shares the value 4 with Hoot, so the two compare equal and cannot be told apart
    /// once stored.
    /// </summary>
    LargeHoot = 4
  }

  public enum Regions
  {
    US,
    DE,
    SG,
    AU
  }
}
