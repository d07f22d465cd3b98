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
        Highlighted
    }
}
