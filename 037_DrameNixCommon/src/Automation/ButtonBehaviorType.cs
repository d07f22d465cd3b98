/*
 * Two button behaviors, numbered implicitly, so Latching is 0 and is the default value.
 */
namespace DrameNix.Common.Automation
{
    public enum ButtonBehaviorType
    {
        Latching,
        Momentary
    }
}
