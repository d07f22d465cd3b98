/*
 * Read-only Priority, unlike the settable one in IPriority.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IPriorizable
    {
        bool Priority { get; }
    }
}
