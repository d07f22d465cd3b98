/*
 * Signature for OnSubscriptionRequest: the from URI and the event text, both BSTR.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnSubscriptionRequestEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string fromUri, [MarshalAs(UnmanagedType.BStr)] string eventStr);
}
