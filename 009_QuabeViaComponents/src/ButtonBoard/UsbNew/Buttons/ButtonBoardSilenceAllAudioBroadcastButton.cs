/*
 * Draws the silence-all-audio-broadcast button and passes presses straight to the mode's handler
 * without logging.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardSilenceAllAudioBroadcastButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.SilenceAllAudioBroadcast;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);
            // Colours and blink rate are set only in SilenceAllAudioBroadcast mode. In any other
            // mode they stay as GetButton built them.
            if (mode == ButtonBoardMode.SilenceAllAudioBroadcast)
            {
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
            mode.OnSilenceAllAudioBroadcast(buttonBoardService, isKeyDown);
        }
    }
}
