/*
 * Carries one dial pad button and whether its key went down (true) or up (false), as the argument
 * DigitPressedCommand receives.
 */
using DrameNix.Common.CallWell;

namespace QuabeVia.Components.CallWell
{
    public class KeyPressCommandParameter
    {
        public KeyPressCommandParameter(DialPadButtonPadButtonEnum button, bool keyDown)
        {
            Button = button;
            KeyDown = keyDown;
        }

        public DialPadButtonPadButtonEnum Button { get; private set; }
        public bool KeyDown { get; set; }
    }
}
