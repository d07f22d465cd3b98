/*
 * Signature for OnPhoneNotify: a single BSTR-marshalled message.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnPhoneNotifyEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string message);
}
