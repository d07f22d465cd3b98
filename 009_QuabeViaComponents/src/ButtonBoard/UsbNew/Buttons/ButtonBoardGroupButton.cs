/*
 * Draws a group key from the group state cache for the mapping id. The key is green when the
 * group's State is true and dark blue otherwise, and presses are passed, with the button itself,
 * to the mode's group handler.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
	public class ButtonBoardGroupButton : ButtonBoardButtonBase
	{
		public override ButtonType ButtonType => ButtonType.Group;

		public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
		{
			var group = buttonBoardService.StateService.GetGroupStateCache(Mapping.Id);
			// A missing group passes a null label to GetButton, and the null-coalescing check
			// below treats it as off.
			clo_packet_button_box_t btncfg = ButtonBox.GetButton(group?.Label, Mapping.ButtonBoxIndex, Mapping.LogService);

			if (group?.State ?? false)
			{
				btncfg.bkg_rgb_off = Colors.color_green;
				btncfg.bkg_rgb_on = Colors.color_green;
				btncfg.border_rgb_off = Colors.color_black;
				btncfg.border_rgb_on = Colors.color_black;
			}
			else
			{
				btncfg.bkg_rgb_off = Colors.color_darkblue;
				btncfg.bkg_rgb_on = Colors.color_darkblue;
				btncfg.border_rgb_off = Colors.color_grayscale10;
				btncfg.border_rgb_on = Colors.color_grayscale10;
			}

			btncfg.text_rgb_off = Colors.color_white;
			btncfg.text_rgb_on = Colors.color_white;
			// Both looks share the same blink rate and white text.
			btncfg.blink_rate = 10;

			buttonBoardService.Device.SendToDevice(Mapping.PageIndex, btncfg);
		}

		public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
		{
			mode.OnGroupButtonPressed(this, buttonBoardService, isKeyDown);
		}
	}
}
