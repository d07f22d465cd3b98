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

        // Members below are added from the callers. BusyWithNoActiveCall is no device: the sound
        // player plays it on the notification device. The others are the same devices under the
        // names they use.
        BusyWithNoActiveCall = DeviceCount + 1,
        Microphone = Mic,
        Computer = Mic,
        Speaker = Mic,
        Headset = Mic,
        Left = LeftHandset,
        Handset = LeftHandset,
        HandsetLeft = LeftHandset,
        AudioHandsetLeft = LeftHandset,
        LineSink = LeftHandset,
        Speaker2 = LeftHandset,
        Right = RightHandset,
        HandsetRight = RightHandset,
        HandsetRightAudio = RightHandset,
        LineSinkRh = RightHandset,
        Speaker3 = RightHandset,
        Unknown = None,
        NoAudioPossible = None,
        // The CloudHub modes (018) pick the default target, the enum's default value, when every slot is blank.
        Default = Mic,

        // Added from the callers: the gateway (015) names these same values so.
        Primary = Mic,
        SPK = Mic,
        RX0 = LeftHandset,
        RX1 = RightHandset,
        kBttn = Mic,
        kSpeaker = LeftHandset,
        kSpeakerRight = RightHandset
    }
}
