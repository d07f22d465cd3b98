/*
 * Button that is told through OnLogOff when the user logs off.
 */
namespace DrameNix.Common.DialPadState
{
    public interface ILogOffActivityAwareButton
    {
        void OnLogOff();
    }
}
