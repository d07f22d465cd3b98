/*
 * The source of an intercom dial pad toggle, passed to
 * IButtonStore.ToggleDynamicGroupIntercomDialPad.
 */
namespace DrameNix.Common.DialPadState
{
    public enum ToggleIntercomDialPadFrom
    {
        CallHistory,
        C9Device,
        Other,
    }
}
