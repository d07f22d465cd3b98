/*
 * Draws the shout-down silence button, highlighted while the board is in ShoutDownSilence mode.
 * Presses go to the mode's silence-shout handler after a KPI event is logged.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardShoutDownSilenceButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.ShoutDownSilence;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

            if (mode == ButtonBoardMode.ShoutDownSilence)
            {
                packet.bkg_rgb_off = Colors.color_black;
                packet.bkg_rgb_on = Colors.color_purple;

                packet.border_rgb_off = Colors.color_purple;
                packet.border_rgb_on = Colors.color_black;

                packet.blink_rate = 2;

                packet.line4_text = "On      ";
            }
            else
            {
                packet.bkg_rgb_off = Colors.color_purple;
                packet.bkg_rgb_on = Colors.color_purple;

                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;

                packet.blink_rate = 10;
            }

            packet.text_rgb_off = Colors.color_white;
            packet.text_rgb_on = Colors.color_white;

            packet.line2_text = "Silence ";
            packet.line3_text = " Shout  ";

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // Logged on each call, for key down and key up alike.
            Mapping.LogService.Kpi("Silence Shout used");
            mode.OnSilenceShoutPressed(buttonBoardService, isKeyDown);
        }
    }
}
