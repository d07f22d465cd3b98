/*
 * Signature for OnReceivedRequestUpdate: connection and line ids, then a BSTR message.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnReceivedRequestUpdateEventHandler(
    int ConnectionId, int LineId, [MarshalAs(UnmanagedType.BStr)] string msg);
}
