/*
 * Signature for OnReceivedSipNotifyMsgInDialog: connection and line ids, then a BSTR notify
 * message.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnReceivedSipNotifyMsgInDialogEventHandler(
    int connectionId, int lineId, [MarshalAs(UnmanagedType.BStr)] string NotifyMsg);
}
