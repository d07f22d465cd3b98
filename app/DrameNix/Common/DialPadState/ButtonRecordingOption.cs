namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Recording choice for a single button, fixed or as a starting state.
    /// </summary>
    public enum ButtonRecordingOption
    {
        On,
        Off,
        InitiallyOn,
        InitiallyOff,

        // Members below are added from the callers: the options recorded from the start, under the
        // names the button view model reads.
        RecordOnButtonPress = On,
        StartRecordingOnLogin = InitiallyOn
    }
}
