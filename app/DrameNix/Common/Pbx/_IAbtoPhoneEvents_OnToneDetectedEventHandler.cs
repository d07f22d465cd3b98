/*
 * Signature for OnToneDetected: a ToneType, a BSTR tone string, then connection and line ids.
 */
using System.Runtime.InteropServices;

namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnToneDetectedEventHandler(
    ToneType type, [MarshalAs(UnmanagedType.BStr)] string ToneStr, int ConnectionId, int LineId);
}
