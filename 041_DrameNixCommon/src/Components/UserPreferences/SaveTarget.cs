/*
 * Selects what a preference save covers; None is zero and the save default.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    public enum SaveTarget
    {
        None,
        ButtonBoard,
        BroadcastGroups
    }
}
