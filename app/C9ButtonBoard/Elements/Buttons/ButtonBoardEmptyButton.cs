/*
 * Builds the packet for a blank key and serves as the fallback drawing for other keys.
 * MakeEmptyButton fetches the stored packet for an id and box index and then recolours it gray
 * with a black border and white text. Presses go to the mode's empty-button handler.
 */
using C9Logging.Contracts;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Services.Mapping;

namespace C9ButtonBoard.Elements.Buttons
{
    public class ButtonBoardEmptyButton : ButtonBoardButtonBase
    {
        public static clo_packet_button_box_t MakeEmptyButton(string id, int index, ILogService logService)
        {
            return ToEmptyButtonBox(ButtonBox.GetButton(id, index, logService));
        }

        /// <summary>
        /// Sets the on and off colours to the same values, so the key looks the same in either
        /// state; the text lines are left as fetched.
        /// </summary>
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

        static ButtonBoardEmptyButton()
        {
            Default = new ButtonBoardEmptyButton();
        }

        public static ButtonBoardEmptyButton Default { get; }

        public override ButtonType ButtonType => ButtonType.None;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, MakeEmptyButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService));
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
        }

        /// <summary>
        /// Builds a mapping with a null first argument, an empty id and MappingType.Empty for the
        /// given index, then stores it through the base Initialize.
        /// </summary>
        public IButtonBoardButton Initialize(int index)
        {
            return Initialize(new Mapping<ButtonBoardEmptyButton>(null, string.Empty, index, false, false, MappingType.Empty));
        }
    }
}
