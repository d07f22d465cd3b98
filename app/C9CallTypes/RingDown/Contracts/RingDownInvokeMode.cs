namespace C9CallTypes.RingDown.Contracts
{
    /// <summary>
    /// How a ring-down request is invoked; it fills the TK type argument of IConnectionRequest.
    /// </summary>
    public enum RingDownInvokeMode
    {
        Automatic,
        Connect,
        Release,
        Hold,
        ForceConnect,

        // The modes above under the names their senders and readers use: the button sends Connect
        // for a press, ForceConnect for a press on a chosen device, AutoAnswer from the toast and
        // ReleaseCall to hang up; the connection strategy reads Held (a press that toggles the line),
        // Active (connect, moving the line to the requested device), JustHold and Release.
        ReleaseCall = Release,
        JustHold = Hold,
        Held = Connect,
        Active = ForceConnect,
        AutoAnswer = ForceConnect
    }
}
