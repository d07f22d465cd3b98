/*
 * Signature for OnUnRegistered: a single BSTR-marshalled message.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnUnRegisteredEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string Msg);
}
