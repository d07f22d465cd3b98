/*
 * Draws the Index key and forwards presses to the mode's index handler.
 */
using QuabeVia.Components;
using C9ButtonBoard.Contracts;
using DrameNix.Contracts;
using System;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
	public class ButtonBoardIndexButton : ButtonBoardFunctionButtonBase
	{
		public override ButtonType ButtonType => ButtonType.Index;

		public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
		{
			var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

			// Colours are set only in LevelFloat mode; in other modes they stay as
			// ButtonBox.GetButton returned them. The white text and line labels below apply in
			// every mode.
			if (mode == ButtonBoardMode.LevelFloat)
			{
				packet.bkg_rgb_off = Colors.color_purple;
				packet.bkg_rgb_on = Colors.color_purple;
				packet.border_rgb_off = Colors.color_black;
				packet.border_rgb_on = Colors.color_black;
				packet.blink_rate = 10;
			}

			packet.text_rgb_off = Colors.color_white;
			packet.text_rgb_on = Colors.color_white;
			packet.line2_text = " Index ";
			packet.line3_text = "";
			packet.line4_text = "";

			buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
		}

		public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
		{
			mode.OnButtonBoardIndexButtonPressed(buttonBoardService, isKeyDown);
		}

	}
}
