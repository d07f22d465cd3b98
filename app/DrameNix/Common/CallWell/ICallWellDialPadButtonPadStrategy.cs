/*
 * Mode-specific button pad behaviour. Each method takes the pad as an argument, so a single
 * strategy can serve any pad.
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
}
