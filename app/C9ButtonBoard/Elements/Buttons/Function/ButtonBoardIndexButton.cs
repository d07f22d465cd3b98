/*
 * Renders the Index button with a fixed label and white text, and forwards presses to the mode's
 * OnButtonBoardIndexButtonPressed.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    public class ButtonBoardIndexButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.Index;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

            // Outside Standard mode, no background, border or blink values are set here, so the
            // packet keeps whatever GetButton returned.
            if (mode == ButtonBoardMode.Standard)
            {
                // These are the same values the function base class sets, so in Standard mode the
                // Index button matches the other function buttons.
                packet.bkg_rgb_off = Colors.color_purple;
                packet.bkg_rgb_on = Colors.color_purple;
                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;
                packet.blink_rate = 10;
            }

            // Text colour is set outside the mode check, so it is white in every mode.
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
