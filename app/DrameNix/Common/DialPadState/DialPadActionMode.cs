namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Whether an action opens or closes the dial pad, or does neither.
    /// </summary>
    public enum DialPadActionMode {
        None, Open, Close,

        // Members below are added from the callers.
        Conference,
        Remote,
        Activating = Open,
        Deactivating = Close
    }
}
