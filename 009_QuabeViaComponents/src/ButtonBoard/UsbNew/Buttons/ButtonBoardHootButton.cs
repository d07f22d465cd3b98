using C9ButtonBoard.Contracts;
using MineTra.Components.Gateway;
using DrameNix.Contracts;
using C9StateMachine;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
	public class ButtonBoardHootButton : ButtonBoardTraderButtonBase
	{
		public override ButtonType ButtonType => ButtonType.Hoot;

		public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
		{
			var state = buttonBoardService.StateService.GetButtonStateCache<HootState>(Mapping.Id);

			if (state == null)
			{		
				buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService));
				return;
			}

			var packet = GeneratePrintPacket(state, Mapping.ButtonBoxIndex, Mapping.LogService);

			buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
		}

		/// <summary>
		/// The flags are checked in order, and each later match overwrites earlier colours, so
		/// IsAllBusy wins over IsUBusy, IsIBusy, IsActive and IsOffline. A field set only by an
		/// earlier branch survives: with IsIBusy and IsAllBusy both true, the key is plain green
		/// but keeps blink rate 2. With no flag set, the colours stay as ButtonBox.GetButton
		/// returned them.
		/// </summary>
		public static clo_packet_button_box_t GeneratePrintPacket(TraderButtonStateCache<HootState> state, int buttonBoxIndex, ILogService logService)
		{
			var packet = ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);
			packet.line4_text = "    HOOT";

			if (state.CurrentState.IsOffline)
			{
				packet.bkg_rgb_off = Colors.color_black;
				packet.bkg_rgb_on = Colors.color_black;
				packet.border_rgb_off = Colors.color_grayscale10;
				packet.border_rgb_on = Colors.color_grayscale10;
			}

			if (state.CurrentState.IsActive)
			{
				packet.bkg_rgb_off = Colors.color_darkblue;
				packet.bkg_rgb_on = Colors.color_darkblue;
				packet.border_rgb_off = Colors.color_grayscale10;
				packet.border_rgb_on = Colors.color_grayscale10;
			}

			if (state.CurrentState.IsIBusy)
			{
				packet.bkg_rgb_off = Colors.color_darkGreen;
				packet.bkg_rgb_on = Colors.color_green;
				packet.border_rgb_off = Colors.color_black;
				packet.border_rgb_on = Colors.color_black;
				packet.line1_text = state.Device.ToButtonBoxPacket(false);
				packet.blink_rate = 2;
			}

			if (state.CurrentState.IsUBusy)
			{
				packet.bkg_rgb_off = Colors.color_darkRed;
				packet.bkg_rgb_on = Colors.color_red;
				packet.border_rgb_off = Colors.color_black;
				packet.border_rgb_on = Colors.color_black;
				packet.line1_text = state.Device.ToButtonBoxPacket(false);
				packet.blink_rate = 2;
			}

			if (state.CurrentState.IsAllBusy)
			{
				packet.bkg_rgb_off = Colors.color_green;
				packet.bkg_rgb_on = Colors.color_green;
				packet.border_rgb_off = Colors.color_black;
				packet.border_rgb_on = Colors.color_black;
				packet.line1_text = state.Device.ToButtonBoxPacket(false);
			}

			packet.text_rgb_off = Colors.color_white;
			packet.text_rgb_on = Colors.color_white;

			return packet;
		}
	}
}
