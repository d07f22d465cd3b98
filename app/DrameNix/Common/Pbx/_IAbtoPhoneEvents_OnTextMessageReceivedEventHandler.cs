/*
 * Signature for OnTextMessageReceived: the sender and the message, both BSTR-marshalled strings.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnTextMessageReceivedEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string from, [MarshalAs(UnmanagedType.BStr)] string message);
}
