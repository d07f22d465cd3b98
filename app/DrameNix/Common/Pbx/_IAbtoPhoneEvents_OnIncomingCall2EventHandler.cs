/*
 * Signature for OnIncomingCall2: from and to BSTR addresses, then connection and line ids.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnIncomingCall2EventHandler(
    [MarshalAs(UnmanagedType.BStr)] string addrFrom, [MarshalAs(UnmanagedType.BStr)] string addrTo, int connectionId, int lineId);
}
