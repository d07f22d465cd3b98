/*
 * Returns the button pad strategy for a given DialPadButtonPadMode.
 */
namespace DrameNix.Common.CallWell
{
    public interface ICallWellDialPadButtonPadStrategyFactory
    {
        ICallWellDialPadButtonPadStrategy GetStrategy(DialPadButtonPadMode mode);
    }
}
