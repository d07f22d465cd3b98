/*
 * Signature for OnClearedConnection: a connection id, then a line id.
 */
namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnClearedConnectionEventHandler(
    int connectionId, int lineId);
}
