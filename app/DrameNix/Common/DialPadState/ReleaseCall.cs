/*
 * Call release delegate taking a connection result. globalRelease and isShutDown default to false.
 * IButtonStore exposes it as the OnReleaseCall event.
 */
namespace DrameNix.Common.DialPadState
{
    public delegate void ReleaseCall(CallConnections.IConnectionResult result, bool globalRelease = false, bool isShutDown = false);
}
