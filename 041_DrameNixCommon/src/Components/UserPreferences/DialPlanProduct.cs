/*
 * Dial-plan features by fixed value; zero, the default, is FeatureDisabled.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    public enum DialPlanProduct
    {
        FeatureDisabled = 0,
        CloudDialTone = 1,
        ClickToCall = 2
    }
}
