/*
 * Names the four dial pad tabs, used as the type of ICallWellDialToneDialPadItem.OpenTab.
 */
namespace DrameNix.Common.CallWell
{
    public enum DialPadTab
    {
        DialPad,
        ActiveCalls,
        Recents,
        SpeedDial
    }
}
