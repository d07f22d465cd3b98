/*
 * An empty-looking key that reports HandsetToggle, with refresh and presses inherited.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
	public class ButtonBoardHandsetToggleButton : ButtonBoardEmptyButton
	{
		public override ButtonType ButtonType => ButtonType.HandsetToggle;
	}
}
