/*
 * Signature for OnEstablishedCall: a BSTR address, then connection and line ids.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnEstablishedCallEventHandler(
    [MarshalAs(UnmanagedType.BStr)] string adress, int connectionId, int lineId);
}
