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
        Enable=10,

        // Members below are added from the callers: the same commands under the names they use
        // (the playback service's rewind is the engine's repeat).
        PLAYBACK_STOP = Stop,
        PLAYBACK_PLAY = Play,
        PLAYBACK_BACKWARDS = Repeat,
        PLAYBACK_SKIP = Skip
    }
}
