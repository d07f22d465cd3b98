namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Source of a hardware or screen press.
    /// </summary>
    public enum HardwareType
    {
        CloudHub,
        ButtonBoard,
        TouchScreen,

        // Added from the callers: the shout-down button tells a mouse press apart from hardware and touch.
        Mouse
    }
}
