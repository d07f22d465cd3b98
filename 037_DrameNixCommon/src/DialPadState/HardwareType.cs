/*
 * Which hardware, CloudHub or ButtonBoard, a press or conference join came from.
 */
namespace DrameNix.Common.DialPadState
{
    public enum HardwareType
    {
        CloudHub,
        ButtonBoard
    }
}
