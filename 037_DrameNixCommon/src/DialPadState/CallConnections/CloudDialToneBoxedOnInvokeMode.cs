/*
 * Invoke modes for a boxed-on cloud dial tone connection, adding ReleaseBoxOn.
 */
namespace DrameNix.Common.DialPadState.CallConnections
{
    public enum CloudDialToneBoxedOnInvokeMode
    {
        Automatic,
        Connect,
        Release,
        ReleaseBoxOn
    }
}
