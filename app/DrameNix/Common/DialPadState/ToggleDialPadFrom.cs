/*
 * Says whether a dial pad toggle came from an idle line appearance.
 */
namespace DrameNix.Common.DialPadState
{
    public enum ToggleDialPadFrom
    {
        IdleLineAppearance,
        Other
    }
}
