namespace MineTra.Contracts
{
    /// <summary>
    /// Defines the external webrtc engines audio device settings.
    /// </summary>
    /// <remarks>CloudHub dynamically sets the local audio device --  LHS and RHS is programmatically set while at runtime.</remarks>
    public enum WebRtcEngineDevice
    {
        /// <summary>
        /// Primary is 0, and the Raw variants are numbered 3 to 5.
        /// </summary>
        Primary =  0,
        /// <summary>
        /// Left must stay equal to RingdownEngine, and Right to ShoutdownEngine.
        /// </summary>
        Left = (int)WebRtcEngine.RingdownEngine,
        Right =  (int)WebRtcEngine.ShoutdownEngine,
        /// <summary>
        /// The Raw variants sit at the logical values plus three (for example Left 1 becomes
        /// RawLeft 4).
        /// </summary>
        RawPrimary = 3,
        RawLeft= 4,
        RawRight=5,

        // Added from the callers: the gateway (015) names these same values so.
        kPrimarySpeaker = Primary,
        kSecondarySpeaker = Left,
        kRightHandset = Right,
        kSecondarySpeakerRaw = RawLeft,
        kRightHandsetRaw = RawRight,
        AudioProfilePrimary = Primary,
        AudioProfileLeft = Left,
        AudioProfileRight = Right,
        DMPrimary = RawPrimary,
        DMLeft = RawLeft,
        DMRight = RawRight,
        SpeakerDevice = Primary,
        HandsetDeviceLeft = Left,
        HandsetDeviceRight = Right,
        // Added from the callers: the audio wizard's and profiles' names for the same devices
        // (the primary is the speaker/shout-down microphone, left and right the ring-down
        // handsets); the input meters read the Raw variants.
        Microphone = Primary,
        Speaker = Primary,
        Shoutdown = Primary,
        LeftHandset = Left,
        LeftHandSet = Left,
        RingdownLhs = Left,
        RightHandset = Right,
        RightHandSet = Right,
        RingdownRhs = Right,
        MicrophoneNoiseReductionLevel = RawPrimary,
        LeftHandsetNoiseReductionLevel = RawLeft,
        RightHandsetNoiseReductionLevel = RawRight,
        // Added from the callers: the main view model names the two handsets.
        Handset = Left,
        HandsetRight = Right
    }
}
