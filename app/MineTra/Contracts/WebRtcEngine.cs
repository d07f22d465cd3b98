namespace MineTra.Contracts
{
    /// <summary>
    /// Defines the external webrtc engines that CloudHub controls.
    /// </summary>
    /// <remarks>CloudHub dynamically sets the local audio device --  LHS and RHS is programmatically set while at runtime.</remarks>
    public enum WebRtcEngine
    {
        /// <summary>
        /// Explicit values of 1 and 2; WebRtcEngineDevice.Left and Right reuse them.
        /// </summary>
        RingdownEngine=1,
        ShoutdownEngine=2,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        // The audio profiles' items name it for all three desktop devices.
        Desktop = 3
    }
}
