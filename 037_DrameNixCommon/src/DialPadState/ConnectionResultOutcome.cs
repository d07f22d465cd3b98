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
        MissingAudioDevice = InvalidDeviceTarget
    }
}
