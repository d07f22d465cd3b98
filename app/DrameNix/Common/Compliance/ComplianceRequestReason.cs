namespace DrameNix.Common.Compliance
{
    /// <summary>
    /// The event that caused a compliance request to be raised.
    /// </summary>
    public enum ComplianceRequestReason
    {
        LogOff,
        Unsubscribe,
        RecordingFileRotate,
        SocketObjectReceived,

        // Added from the call types' callers: the events that their compliance records tell
        // apart from the ones above.
        FarEndOtherUUserMutedSpeakerButton,
        FarEndOtherUUserUnMutedSpeakerButton,
        StartRecording,
        ButtonDeletion,
        ManualEject,
        Other
    }
}
