namespace MineTra.Contracts
{
    public enum C9GlobalMuteType
    {
        /// <summary>
        /// Explicit values keep the numbers stable if members are reordered.
        /// </summary>
        NoMute = 0,
        HandsetMute = 1,
        MicrophoneMute = 2,

        // Added from the callers: the gateway (015) names these same values so.
        kUngroup = NoMute,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        kGlobalMute = 3,
        kIcmMute = 4
    }
}
