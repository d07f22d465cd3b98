/*
 * Handler signature with a line id, a connection id and an int error code.
 */
namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnHoldErrorEventHandler(
    int LineId, int ConnectionId, int errcode);
}
