namespace C9Automation.BackEndApis.Domain.User
{
  public enum PrivacySetting
  {
    /// <summary>
    /// Explicit values 0 to 2 keep each option's number fixed even if the members are reordered.
    /// </summary>
    FeatureDisabled = 0,

    DefaultOff = 1,

    DefaultOn = 2,
  }
}
