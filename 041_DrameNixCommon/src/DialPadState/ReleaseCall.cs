/*
 * Release callback that carries the connection result; both of its flags default to false.
 */
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.DialPadState
{
    public delegate void ReleaseCall(IConnectionResult result, bool globalRelease = false, bool isShutDown = false);
}
