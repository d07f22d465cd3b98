/*
 * Declares the per-mode strategy contract for a dial pad button pad. A factory maps a
 * DialPadButtonPadMode to a strategy, and every strategy method acts on the pad passed in.
 */
namespace DrameNix.Common.CallWell
{
    public interface ICallWellDialPadButtonPadStrategy
    {
        void SendToneOnEntry(ICallWellDialPadButtonPad buttonPad, string previousString);
        void OnPaste(ICallWellDialPadButtonPad buttonPad);
        void Send(ICallWellDialPadButtonPad buttonPad, bool isBoxedOn);
        bool CanSend(ICallWellDialPadButtonPad buttonPad);
    }
    public interface ICallWellDialPadButtonPadStrategyFactory
    {
        ICallWellDialPadButtonPadStrategy GetStrategy(DialPadButtonPadMode mode);
    }
}
