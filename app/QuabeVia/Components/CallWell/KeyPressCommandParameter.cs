/*
 * Carries which dial pad button a key event refers to and whether the key went down.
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
