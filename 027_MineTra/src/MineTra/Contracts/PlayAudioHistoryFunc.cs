namespace MineTra.Contracts
{
    /// <summary>
    /// Enable is pinned at 10 so that it stays separate from the transport commands 0 to 3.
    /// </summary>
    public enum PlayAudioHistoryFunc
    {
        Stop,
        Play,
        Repeat,
        Skip,
        /// <summary>
        /// The value 10 is fixed; new commands must avoid it.
        /// </summary>
        Enable=10
    }
}
