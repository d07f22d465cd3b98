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
        // Added from the callers: the main view model names the speaker and the two handsets.
        Speaker = Primary,
        Handset = Left,
        HandsetRight = Right
    }
}
