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
    }
}
