namespace MineTra.Contracts
{
    /// <summary>
    /// None is -1 so the real devices start at 0 and can index arrays of length DeviceCount.
    /// </summary>
    public enum AudioDeviceTarget
    {
        None = -1,

        // IMPORTANT: These values must match C9Audio/enums_n_constants.h!!
        Mic,
        LeftHandset,
        RightHandset,
        /// <summary>
        /// Equals the number of real devices (3), so it must stay last.
        /// </summary>
        DeviceCount,
    }
}
