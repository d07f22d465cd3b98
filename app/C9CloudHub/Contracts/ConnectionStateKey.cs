namespace C9CloudHub.Contracts
{
    /// <summary>
    /// Defines connection state key
    /// </summary>
    public enum ConnectionStateKey
    {
        /// <summary>
        /// Offline
        /// </summary>
        Offline,

        /// <summary>
        /// Idle
        /// </summary>
        Idle,

        /// <summary>
        /// All devices busy
        /// </summary>
        AllBusy,

        /// <summary>
        /// Busy
        /// </summary>
        Busy,

        /// <summary>
        /// Internal busy
        /// </summary>
        IBusy,

        /// <summary>
        /// Internal hold
        /// </summary>
        IHold,

        /// <summary>
        /// Ring
        /// </summary>
        Ring,

        /// <summary>
        /// Rung
        /// </summary>
        Rung,

        /// <summary>
        /// Unavailable busy
        /// </summary>
        UBusy,

        /// <summary>
        /// Unavailable hold
        /// </summary>
        UHold,

        /// <summary>
        /// Xt hold
        /// </summary>
        XHold,

        /// <summary>
        /// Highlighted
        /// </summary>
        Highlighted,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        // The LED cache names the release key's own light; the call wells name the muted line's
        // light as Mute and as Muted.
        Release,
        Mute,
        Muted = Mute
    }
}
