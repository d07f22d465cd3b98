/*
 * Renders the Silence All AB button with a fixed two-line label and white text, and forwards
 * presses to the mode's OnSilenceAllAudioBroadcast.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    public class ButtonBoardSilenceAllAudioBroadcastButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.SilenceAllAudioBoardcast;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

            // Outside Standard mode, no colours or blink values are set here; only the text lines
            // are forced.
            if (mode == ButtonBoardMode.Standard)
            {
                // Same colours and blink rate as the function base class, applied only in Standard
                // mode.
                packet.bkg_rgb_off = Colors.color_purple;
                packet.bkg_rgb_on = Colors.color_purple;
                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;
                packet.blink_rate = 10;
            }

            packet.line2_text = "Silence";
            packet.line3_text = " All AB";
            packet.line4_text = "";

            packet.text_rgb_off = Colors.color_white;
            packet.text_rgb_on = Colors.color_white;

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // Both key down and key up are passed on, with isKeyDown given to the mode unfiltered.
            mode.OnSilenceAllAudioBroadcast(buttonBoardService, isKeyDown);
        }
    }
}
