/*
 * Signature for OnInitialized: a single BSTR-marshalled message.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnInitializedEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string Msg);
}
