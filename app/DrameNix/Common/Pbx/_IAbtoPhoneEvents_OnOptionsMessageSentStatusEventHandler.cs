/*
 * Signature for OnOptionsMessageSentStatus: a BSTR address and an int bSuccess.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnOptionsMessageSentStatusEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string address, int bSuccess);
}
