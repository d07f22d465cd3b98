/*
 * Signature for OnHoldCall: a line id and an int isHeld.
 */
namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnHoldCallEventHandler(
    int LineId, int isHeld);
}
