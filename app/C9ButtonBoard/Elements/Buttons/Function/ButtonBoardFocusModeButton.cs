/*
 * Renders a Focus button whose third line and colours follow the FocusMode flag in the button
 * store, and forwards presses to the factory's current mode.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    public class ButtonBoardFocusModeButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.FocusMode;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

            // When the flag is on, the off and on colour pairs differ, with black and purple
            // swapping between background and border; when it is off, both pairs are the same
            // purple background and black border. Blink rate is not set here, so it keeps the
            // value from GetButton.
            if (buttonBoardService.ButtonStore.Value.FocusMode)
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
            buttonBoardService.Factory.CurrentMode.OnFocusModePressed(buttonBoardService, isKeyDown);
        }
    }
}
