/*
 * Builds the grey placeholder key for unassigned or unavailable buttons, and other buttons call
 * MakeEmptyButton directly to blank themselves. ToEmptyButtonBox recolours a packet from
 * ButtonBox.GetButton but keeps its text, and Refresh sends the result to the mapped page.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
	public class ButtonBoardEmptyButton : ButtonBoardButtonBase
	{
		/// <summary>
		/// Creates the shared Default instance once, before the type is first used.
		/// </summary>
		static ButtonBoardEmptyButton()
		{
			Default = new ButtonBoardEmptyButton();
		}

		public static ButtonBoardEmptyButton Default { get; }

		public static clo_packet_button_box_t MakeEmptyButton(string id, int index, ILogService logService)
		{
			return ToEmptyButtonBox(ButtonBox.GetButton(id, index, logService));
		}

		internal static clo_packet_button_box_t ToEmptyButtonBox(clo_packet_button_box_t btncfg)
		{
			btncfg.bkg_rgb_off = Colors.color_grayscale10;
			btncfg.bkg_rgb_on = Colors.color_grayscale10;
			btncfg.border_rgb_off = Colors.color_black;
			btncfg.border_rgb_on = Colors.color_black;
			btncfg.text_rgb_off = Colors.color_white;
			btncfg.text_rgb_on = Colors.color_white;
			btncfg.blink_rate = 10;

			return btncfg;
		}

		public override ButtonType ButtonType => ButtonType.NoButton;

		public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
		{
			buttonBoardService.Device.SendToDevice(Mapping.PageIndex, MakeEmptyButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService));
		}

		public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
		{
			mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
		}

		/// <summary>
		/// Builds a NoButton mapping for the given index with an empty id and passes it to the
		/// inherited Initialize.
		/// </summary>
		public IButtonBoardButton Initialize(int index)
		{			
			return Initialize(new Mapping<ButtonBoardEmptyButton>(null, string.Empty, index, false, false, MappingType.NoButton));
		}
	}
}
