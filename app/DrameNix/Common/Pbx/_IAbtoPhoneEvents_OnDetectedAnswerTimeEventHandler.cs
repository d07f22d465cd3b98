/*
 * Signature for OnDetectedAnswerTime: an int TimeSpanMs, then a connection id.
 */
namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnDetectedAnswerTimeEventHandler(
    int TimeSpanMs, int ConnectionId);
}
