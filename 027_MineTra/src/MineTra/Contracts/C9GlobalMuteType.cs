namespace MineTra.Contracts
{
    public enum C9GlobalMuteType
    {
        /// <summary>
        /// Explicit values keep the numbers stable if members are reordered.
        /// </summary>
        NoMute = 0,
        HandsetMute = 1,
        MicrophoneMute = 2
    }
}
