namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Numeric values are set explicitly and 0 means no outcome yet.
    /// </summary>
    public enum ConnectionResultOutcome
    {
        Indeterminate = 0,
        Executed = 1,
        InvalidDeviceTarget = 2
    }
}
