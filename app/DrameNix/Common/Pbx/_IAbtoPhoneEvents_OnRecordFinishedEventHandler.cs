/*
 * Signature for OnRecordFinished: a single BSTR-marshalled message.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnRecordFinishedEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string message);
}
