/*
 * Invoke modes for Pbx items, including hold variants and an Error mode.
 */
namespace DrameNix.Common.DialPadState
{
    public enum PbxInvokeMode { Connect, Release, TransferHold, ConferenceHold, Hold , Error}
}
