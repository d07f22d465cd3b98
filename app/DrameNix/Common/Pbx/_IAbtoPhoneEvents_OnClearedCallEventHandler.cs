/*
 * Signature for OnClearedCall: a BSTR message, then a status and a line id.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnClearedCallEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string Msg, int status, int lineId);
}
