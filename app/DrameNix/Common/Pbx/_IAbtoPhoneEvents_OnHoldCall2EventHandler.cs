/*
 * Signature for OnHoldCall2: line and connection ids, then two VARIANT_BOOL-marshalled flags, put
 * on hold first and remote second.
 */
namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnHoldCall2EventHandler(
    int LineId, int ConnectionId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] bool isPutOnHold, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] bool isRemote);
}
