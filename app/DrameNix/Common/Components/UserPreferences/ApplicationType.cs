/*
 * The numbers are set explicitly and skip 2 and 3, so any stored or transmitted value must match
 * them exactly.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    public enum ApplicationType
    {
        Enterprise = 0,
        Professional = 1,
        InstantVoice = 4
    }
}
