/*
 * Three header kinds; None is 0 and so the enum's default value.
 */
namespace DrameNix.Common.Components.Core
{
    public enum MessageHeaderType
    {
        None,
        Syslog,
        ActivityRecord
    }
}
