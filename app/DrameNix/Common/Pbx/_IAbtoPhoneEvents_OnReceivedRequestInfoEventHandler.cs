/*
 * Signature for OnReceivedRequestInfo: connection and line ids, then a content type and a body,
 * both BSTR.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnReceivedRequestInfoEventHandler(
    int ConnectionId, int LineId, [MarshalAs(UnmanagedType.BStr)] string contentType, [MarshalAs(UnmanagedType.BStr)] string body);
}
