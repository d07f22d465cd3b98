/*
 * Invoke modes for cloud dial tone connections: connect and release, hold variants, conference and
 * transfer requests, a split, and error and timeout outcomes.
 */
namespace DrameNix.Common.DialPadState.CallConnections
{
    public enum CloudDialToneInvokeMode
    {
        Automatic,
        Connect,
        Release,
        Hold,
        TransferHold,
        ConferenceHold,
        LineAppearanceRequest,
        ConferenceRequest,
        TransferRequest,
        ConferenceSplit,
        BoxOnRelease,
        Error,
        Timeout,
        AssignUnsupervisedConferenceId
    }
}
