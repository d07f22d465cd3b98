/*
 * Signature for OnToneReceived: tone, connection id and line id, all plain ints.
 */
namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnToneReceivedEventHandler(int tone, int connectionId, int lineId);
}
