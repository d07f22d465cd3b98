/*
 * Result of IFocusModeFocusable.OnFocusChanged: leave the volume alone, or set it to focus or
 * standard.
 */
namespace DrameNix.Common.DialPadState
{
    public enum FocusModeVolumeOutcome
    {
        DoNotSet,
        SetToFocus,
        SetToStandard,
    }
}
