namespace C9Automation.Configuration
{
  /// <summary>
  /// Same order as Regions in CallDataApi, so the numbers line up, but the two are separate types.
  /// </summary>
  public enum Region
  {
    Use1, // N. Virginia - US
    Euc1, // Frankfurt - EU 
    Apse1, // Singapore - APAC
    Apse2, // Sydney - Australia
  }
}
