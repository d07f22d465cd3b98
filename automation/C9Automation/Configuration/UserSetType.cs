namespace C9Automation.Configuration
{
  /// <summary>
  /// NoSelection is zero, so an unset value means nothing was chosen.
  /// </summary>
  public enum UserSetType
  {
    NoSelection,

    Trader,

    Cdt,

    C2c,

    Manual,

    /// <summary>
    /// The name the session service reads.
    /// </summary>
    UserFixtures
  }
}
