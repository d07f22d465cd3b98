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
        SocketObjectReceived
    }
}
