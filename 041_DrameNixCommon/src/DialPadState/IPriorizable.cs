/*
 * A read-only priority flag, unlike the settable one on IPriority; IButtonDialPadItem extends this
 * interface.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IPriorizable
    {
        bool Priority { get; }
    }
}
