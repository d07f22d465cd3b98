/*
 * Log off hook for buttons, taking no arguments and returning nothing.
 */
namespace DrameNix.Common.DialPadState
{
    public interface ILogOffActivityAwareButton
    {
        void OnLogOff();
    }
}
