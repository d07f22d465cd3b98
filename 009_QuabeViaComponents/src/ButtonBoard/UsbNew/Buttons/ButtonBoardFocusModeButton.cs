using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
	public class ButtonBoardFocusModeButton : ButtonBoardFunctionButtonBase
	{
		public override ButtonType ButtonType => ButtonType.Focus;

		public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
		{
			clo_packet_button_box_t packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

			// When on, the off and on looks use opposite background and border colours; when off,
			// both are purple with a black border.
			if (buttonBoardService.ButtonStore.FocusMode)
			{
				packet.bkg_rgb_off = Colors.color_black;
				packet.bkg_rgb_on = Colors.color_purple;
				packet.border_rgb_off = Colors.color_purple;
				packet.border_rgb_on = Colors.color_black;
				packet.line3_text = "On";
			}
			else
			{
				packet.bkg_rgb_off = Colors.color_purple;
				packet.bkg_rgb_on = Colors.color_purple;
				packet.border_rgb_off = Colors.color_black;
				packet.border_rgb_on = Colors.color_black;
				packet.line3_text = "Off";
			}

			packet.text_rgb_off = Colors.color_white;
			packet.text_rgb_on = Colors.color_white;
			packet.line2_text = "Focus";
			
			buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
		}

		public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
		{
			// Uses the factory's current mode instead of the mode argument, which is not used
			// here.
			buttonBoardService.Factory.CurrentMode.OnFocusModePressed(buttonBoardService, isKeyDown);
		}
	}
}
