namespace DrameNix.Common.Compliance
{
    /// <summary>
    /// Why a compliance call or call record was force terminated. None means no forced termination
    /// is needed.
    /// </summary>
    public enum ComplianceForceTerminationReason
    {
        None,
        NoCallRecord,
        EmptyCallRecord,
        AlreadyEnd,
        TerminateAsUnexpectedRecordingChange,
        TerminateAsRecordingRotation,
        TerminateAsDeviceChange,
        TerminateAsLoggingOff,
        TerminateAsUnsubscribe,
        TerminateAsAnsweredOnNonDefaultDevice,

        // Members below are added from the callers: the reasons that always start a new call
        // record, and None under the name the compliance service compares with.
        Disconnected,
        CallPlacedByMe,
        EsConnected,
        Undefined = None,

        // Added from the shout-down compliance call: a far-end user muting or unmuting the
        // speaker button ends the call record.
        FarEndOtherUUserMutedSpeakerButton,
        FarEndOtherUUserUnMutedSpeakerButton
    }
}
