/*
 * Signature for OnTextMessageSentStatus: a BSTR address and reason, then success as an int.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnTextMessageSentStatusEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string address, [MarshalAs(UnmanagedType.BStr)] string reason, int bSuccess);
}
