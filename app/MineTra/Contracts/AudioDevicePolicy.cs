namespace MineTra.Contracts
{
    // IMPORTANT: This enum must match src/cores/C9Audio/base/enums_n_constants.h
    public enum AudioDevicePolicy
    {
        /// <summary>
        /// Values follow declaration order (KeepActive 0), so reordering changes what the native
        /// side receives.
        /// </summary>
        KeepActive,
        KeepOnFirstUsage,
        ActiveOnUsage,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        DoNothing = 3,
        DoNotRestrict = 4
    }
}
