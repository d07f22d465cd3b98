/*
 * Signature for OnEstablishedConnection: from and to addresses as BSTR strings, then connection
 * and line ids.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnEstablishedConnectionEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string addrFrom, [MarshalAs(UnmanagedType.BStr)] string addrTo, int connectionId, int lineId);
}
