/*
 * Recording modes by fixed value; AlwaysOn is zero, so it is the default.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    public enum RecordingOptions
    {
        AlwaysOn = 0,
        InitiallyOff = 1,
        InitiallyOn = 2
    }
}
