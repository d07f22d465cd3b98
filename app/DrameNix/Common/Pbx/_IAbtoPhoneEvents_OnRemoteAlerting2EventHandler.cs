/*
 * Signature for OnRemoteAlerting2: connection id, line id and response code, then a BSTR reason.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnRemoteAlerting2EventHandler(
    int ConnectionId, int LineId, int responseCode, [MarshalAs(UnmanagedType.BStr)] string reasonMsg);
}
