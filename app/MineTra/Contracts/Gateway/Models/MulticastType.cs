namespace MineTra.Contracts.Gateway.Models
{
    public enum MulticastType
    {
        /// <summary>
        /// Value 1 is unused; the numbers are explicit and must not be renumbered.
        /// </summary>
        None = 0,
        TvAudio = 2,
        HootListener = 3,
        HootTalker = 4,

        // Added from the callers: the gateway (015) names these same values so.
        C9_HOOT_LISTEN = HootListener,
        C9_HOOT_TALKER = HootTalker,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        C9_LISTEN = 5
    }
}
