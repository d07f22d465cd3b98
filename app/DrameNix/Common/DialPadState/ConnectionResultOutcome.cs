namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Numeric values are set explicitly and 0 means no outcome yet.
    /// </summary>
    public enum ConnectionResultOutcome
    {
        Indeterminate = 0,
        Executed = 1,
        InvalidDeviceTarget = 2,

        // Members below are added from the callers: the same values under the names they use.
        Success = Executed,
        MissingAudioDevice = InvalidDeviceTarget,
        Connect = Executed,
        // The call types' names for a request refused for want of a usable device.
        Failed = InvalidDeviceTarget,
        Failure = InvalidDeviceTarget,
        InvalidInitiateRequest = InvalidDeviceTarget,
        PresentAudioError = InvalidDeviceTarget,
        Unauthorized = 3
    }
}
