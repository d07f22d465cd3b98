namespace MineTra.Contracts
{
    public enum C9FilterType
    {
        /// <summary>
        /// Values follow declaration order, starting with C9_Lowpass at 0.
        /// </summary>
        C9_Lowpass,
        C9_Highpass,
        C9_Bandpass,
        C9_Peaking,
        C9_Lowshelf,
        C9_Highshelf,

        // Added from the callers: the peaking filter under the name the native bridge uses.
        PEAK = C9_Peaking,

        // Added from the callers: the gateway (015) names these same values so.
        kLoudnessEqualizer = C9_Peaking,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        NotchFilter = 6
    }
}
