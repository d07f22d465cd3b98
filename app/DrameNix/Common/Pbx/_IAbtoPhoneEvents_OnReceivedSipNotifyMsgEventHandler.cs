/*
 * Signature for OnReceivedSipNotifyMsg: a single BSTR notify message.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnReceivedSipNotifyMsgEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string NotifyMsg);
}
