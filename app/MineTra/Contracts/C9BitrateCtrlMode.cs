namespace MineTra.Contracts
{
    public enum C9BitrateCtrlMode
    {
        /// <summary>
        /// C9_USE_DEFAULT is 0, the value a zero-initialised field holds.
        /// </summary>
        C9_USE_DEFAULT,
        C9_AUTO_ESTIMATE,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        kBitrateCtrlOff = 2,
        kBitrateCtrlMinMax = 3
    }
}
