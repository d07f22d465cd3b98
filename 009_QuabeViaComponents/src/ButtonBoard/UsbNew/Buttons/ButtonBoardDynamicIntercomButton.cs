using C9ButtonBoard.Contracts;
using DrameNix.Common.Components.UserPreferences;
using C9StateMachine;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
	public class ButtonBoardDynamicIntercomButton : ButtonBoardFunctionButtonBase
	{
		public override ButtonType ButtonType => ButtonType.DynamicDirectory;

		public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
		{
			if (buttonBoardService.UserPreferenceCacheService.ApplicationType == ApplicationType.Deb &&
				buttonBoardService.UserInfoCacheService.Value.ReadOnlySettings.DynamicIntercomEnabled)
			{
				clo_packet_button_box_t packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

				// An empty or null selection shows the directory key; any other value is looked up
				// as an intercom state id.
				if (string.IsNullOrEmpty(buttonBoardService.Storage.DisplayedDynamicIcm))
				{
					if (buttonBoardService.Storage.IsIntercomDirectoryOpen)
					{
						packet.bkg_rgb_on = Colors.color_black;
						packet.border_rgb_on = Colors.color_purple;
						packet.blink_rate = 2;
					}
					else
					{
						packet.bkg_rgb_on = Colors.color_purple;
						packet.border_rgb_on = Colors.color_black;
						packet.blink_rate = 10;
					}

					packet.bkg_rgb_off = Colors.color_purple;
					packet.border_rgb_off = Colors.color_black;
				}
				else
				{
					var state = buttonBoardService.StateService.GetButtonStateCache<IntercomState>(buttonBoardService.Storage.DisplayedDynamicIcm);

					if (state == null)
					{
						buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService));
						return;
					}

					packet = ButtonBoardIntercomButton.GeneratePrintPacket(state, Mapping.ButtonBoxIndex, Mapping.LogService);

					// Either writes ICM padded to eight characters or overwrites the last three
					// characters, so "  ABCXYZ" becomes "  ABCICM".
					if (string.IsNullOrEmpty(packet.line4_text))
						packet.line4_text = "     ICM";
					else
						packet.line4_text = packet.line4_text.Substring(0, packet.line4_text.Length - 3) + "ICM";
				}

				packet.text_rgb_off = Colors.color_white;
				packet.text_rgb_on = Colors.color_white;

				buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
				return;
			}

			// Sent with an empty id rather than Mapping.Id, unlike the null-state case above.
			buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
		}

		public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
		{
			mode.OnIntercomDirectoryPressed(buttonBoardService, isKeyDown);
		}
	}
}
