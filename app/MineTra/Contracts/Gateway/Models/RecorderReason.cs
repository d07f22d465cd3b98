namespace MineTra.Contracts.Gateway.Models
{
    public enum RecorderReason
    {
        /// <summary>
        /// Explicit numbers; keep existing values unchanged.
        /// </summary>
        SocketObjectEvent = 0,
        WaveFileExpired = 1,
        ChannelizedWaveFileExpired = 2,
        GlobalRelease = 3,
        RecordingOnDemandChanged = 4,
        UserLogin = 5,
        CompleteCloudDialToneConferenceRequest = 6,
        CloudDialToneToggleDeviceStop = 7,
        Logoff = 8,

        /// <summary>
        /// Unsubscribe is 9; the next new reason should take 10.
        /// </summary>
        Unsubscribe = 9,

        // Added from the callers: the socket object event under the name the button load step uses.
        SoMessage = SocketObjectEvent,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        None = 10
    }
}
