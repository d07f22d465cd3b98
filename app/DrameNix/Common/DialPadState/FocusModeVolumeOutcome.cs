namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Tells the caller which volume to apply after a focus-mode change; 0 leaves it unchanged.
    /// </summary>
    public enum FocusModeVolumeOutcome
    {
        DoNotSet = 0,
        SetToFocus = 1,
        SetToStandard = 2,

        // Members below are added from the callers: the same outcomes under the names they use.
        NoVolumeChange = DoNotSet,
        VolumeChangedFocusModeVolumeSet = SetToFocus,
        VolumeChangedFocusModeVolumeReset = SetToStandard
    }
}
