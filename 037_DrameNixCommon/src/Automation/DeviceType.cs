/*
 * Three devices numbered implicitly from 0, so reordering the members changes their values.
 */
namespace DrameNix.Common.Automation
{
    public enum DeviceType
    {
        Microphone,

        RightHandset,

        LeftHandset
    }
}
