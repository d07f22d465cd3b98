/*
 * Signature for OnSubscriptionTerminated: a single BSTR from URI.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnSubscriptionTerminatedEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string fromUri);
}
