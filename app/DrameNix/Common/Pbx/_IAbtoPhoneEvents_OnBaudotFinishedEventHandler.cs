/*
 * Signature for OnBaudotFinished: a BSTR-marshalled message, then a line id.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnBaudotFinishedEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string Msg, int LineId);
}
