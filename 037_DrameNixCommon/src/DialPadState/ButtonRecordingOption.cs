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
        InitiallyOff
    }
}
