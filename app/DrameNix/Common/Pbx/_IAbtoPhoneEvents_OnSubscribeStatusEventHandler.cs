/*
 * Signature for OnSubscribeStatus: subscription id and status code, then a BSTR message.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnSubscribeStatusEventHandler(
    int subscriptionId, int statusCode, [MarshalAs(UnmanagedType.BStr)] string statusMsg);
}
