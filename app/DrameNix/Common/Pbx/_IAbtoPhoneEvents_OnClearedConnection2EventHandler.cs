/*
 * Signature for OnClearedConnection2: connection id, line id, then status, all ints.
 */
namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnClearedConnection2EventHandler(
    int connectionId, int lineId, int status);
}
