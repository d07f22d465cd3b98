/*
 * Signature for OnRegistered: a single BSTR-marshalled message.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnRegisteredEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string Msg);
}
