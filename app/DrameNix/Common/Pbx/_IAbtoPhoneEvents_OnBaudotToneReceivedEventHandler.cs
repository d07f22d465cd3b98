/*
 * Signature for OnBaudotToneReceived: tone, connection id and line id, all ints.
 */
namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnBaudotToneReceivedEventHandler(
    int Tone, int ConnectionId, int LineId);
}
