/*
 * Signature for OnIncomingCall: a BSTR address and a line id.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnIncomingCallEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string adress, int lineId);
}
