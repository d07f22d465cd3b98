/*
 * Signature for OnRemoteAlerting: connection id and response code, then a BSTR reason.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnRemoteAlertingEventHandler(
    int connectionId, int responseCode, [MarshalAs(UnmanagedType.BStr)] string reasonMsg);
}
