/*
 * Signature for OnPlayFinished: a single BSTR-marshalled message.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnPlayFinishedEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string Msg);
}
