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

        // Members below are added from the callers: the button's device choices under the names
        // its view model offers (the extra device, offered only while it is enabled, is the right
        // handset; the headset is the Mic, as in AudioDeviceTarget).
        Headset = Mic,
        ShadowConnect = LeftHandset,
        OTGDevice = RightHandset,
    }
}
