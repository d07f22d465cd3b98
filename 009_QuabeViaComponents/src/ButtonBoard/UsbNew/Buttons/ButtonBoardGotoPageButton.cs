/*
 * Draws a go-to-page key from its id, a non-empty custom label, or GO HOME, and hands presses,
 * with itself, to the mode's page handler.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
	public class ButtonBoardGotoPageButton : ButtonBoardFunctionButtonBase
	{
		public override ButtonType ButtonType => ButtonType.GoToPage;

		public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
		{
			mode.OnGoToPagePressed(this, buttonBoardService, isKeyDown);
		}

		public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
		{
			string id = Mapping.Id;

			// A custom label mapped to the id replaces it only when non-empty; for example, id
			// GOTO PAGE-3 with custom label Desk sends Desk. The home check below sees the
			// replaced text, so it matches only when GOTO PAGE-1 has no non-empty custom label.
			if (buttonBoardService.MappingService.ButtonBoardCustomLabelMapping.TryGetValue(id, out var custom) &&
				!string.IsNullOrEmpty(custom))
				id = custom;

			// ensure that we use the custom label for all Goto-with-page, but for home the label are fixed to Go Home
			if (id == "GOTO PAGE-1")
				id = "GO HOME";

			clo_packet_button_box_t packet = ButtonBox.GetButton(id, Mapping.ButtonBoxIndex, Mapping.LogService);
			packet.bkg_rgb_off = Colors.color_purple;
			packet.bkg_rgb_on = Colors.color_purple;
			packet.border_rgb_off = Colors.color_black;
			packet.border_rgb_on = Colors.color_black;
			packet.blink_rate = 10;
			packet.text_rgb_off = Colors.color_white;
			packet.text_rgb_on = Colors.color_white;

			buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
		}
	}
}
