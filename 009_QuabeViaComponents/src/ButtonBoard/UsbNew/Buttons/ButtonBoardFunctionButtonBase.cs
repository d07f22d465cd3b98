/*
 * Base for function keys: its Refresh sends a plain purple key with a black border and white text,
 * built from Mapping.Id, for any subclass that does not override it.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
	public abstract class ButtonBoardFunctionButtonBase : ButtonBoardButtonBase
	{
		public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
		{
			clo_packet_button_box_t packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);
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
