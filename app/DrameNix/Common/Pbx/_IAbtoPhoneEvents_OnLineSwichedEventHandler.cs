/*
 * Signature for OnLineSwiched: a single int line id.
 */
namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnLineSwichedEventHandler(
    int lineId);
}
