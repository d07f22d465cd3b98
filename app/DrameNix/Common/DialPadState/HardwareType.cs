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

        // Added from the callers: the shout-down button tells a mouse press, the SIP dynamic
        // intercom a phone press and the hoot button an up event apart from the others.
        Mouse,
        Phone,
        Up,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        // The CloudHub ring-down call well holds with a terminating press.
        ButtonPressTerminate
    }
}
