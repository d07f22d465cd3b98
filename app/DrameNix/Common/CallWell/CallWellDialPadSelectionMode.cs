/*
 * Which pane of the call well's dial pad is selected.
 */
namespace DrameNix.Common.CallWell
{
    public enum CallWellDialPadSelectionMode
    {
        ActiveCall,
        DialPad,
        Recent,
        SpeedDials
    }
}
