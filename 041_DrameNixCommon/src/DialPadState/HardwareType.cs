namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Source of a hardware or screen press.
    /// </summary>
    public enum HardwareType
    {
        CloudHub,
        ButtonBoard,
        TouchScreen
    }
}
