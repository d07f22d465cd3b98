/*
 * Invoke modes named CloudDialToneIm: Mute, Unmute or Drop.
 */
namespace DrameNix.Common.DialPadState.CallConnections
{
    public enum CloudDialToneImInvokeMode
    {
        Mute,
        Unmute,
        Drop
    }
}
