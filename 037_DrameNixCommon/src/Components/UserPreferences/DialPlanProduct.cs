namespace DrameNix.Common.Components.UserPreferences
{
    /// <summary>
    /// Which dial plan product is in use; zero turns the feature off.
    /// </summary>
    public enum DialPlanProduct
    {
        FeatureDisabled = 0,
        CloudDialTone = 1,
        ClickToCall = 2
    }
}
