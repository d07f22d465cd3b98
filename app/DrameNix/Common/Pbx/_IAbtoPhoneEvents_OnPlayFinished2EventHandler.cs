/*
 * Signature for OnPlayFinished2: a BSTR message, then a line id.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnPlayFinished2EventHandler(
    [MarshalAs(UnmanagedType.BStr)] string Msg, int LineId);
}
