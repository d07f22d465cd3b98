/*
 * Signature for OnSubscriptionNotify: a subscription id, then state and notify text as BSTR
 * strings.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnSubscriptionNotifyEventHandler(
    int subscriptionId, [MarshalAs(UnmanagedType.BStr)] string StateStr, [MarshalAs(UnmanagedType.BStr)] string NotifyStr);
}
