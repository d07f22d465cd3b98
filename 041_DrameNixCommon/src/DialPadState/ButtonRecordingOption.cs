/*
 * Per-button recording option: On, Off, InitiallyOn or InitiallyOff.
 */
namespace DrameNix.Common.DialPadState
{
    public enum ButtonRecordingOption
    {
        On,
        Off,
        InitiallyOn,
        InitiallyOff,
    }
}
