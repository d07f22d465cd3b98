namespace C9Automation.Configuration
{
  /// <summary>
  /// Implicit numbering: inserting a member shifts every later value. For example, Dev300 is 4 and
  /// Qa1 is 5.
  /// </summary>
  public enum Environment
  {
    Dev1,

    Dev2,

    Dev3,

    Dev4,

    Dev300,

    Qa1,

    Qa2,

    Qa3,
    
    Prod1,

    // The environments below are named by the clients (InternalUserServiceClient) and were missing here.
    Uat1,

    NrvUat1,

    NrvUat2,

    Demo
  }
}
