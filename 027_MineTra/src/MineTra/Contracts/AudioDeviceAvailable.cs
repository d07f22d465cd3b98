namespace MineTra.Contracts
{
    // IMPORTANT: This enum must match src/cores/C9Audio/enums_n_constants.cpp
    public enum AudioDeviceAvailable
    {
        // IMPORTANT: This enum has to match what is returned from EnumerateAudioDevice.
        Default,
        /// <summary>
        /// Default is 0, so Mic is 1, LeftHandset 2 and RightHandset 3, one above the same names in
        /// AudioDeviceTarget.
        /// </summary>
        Mic,
        LeftHandset,
        RightHandset,
    }
}
