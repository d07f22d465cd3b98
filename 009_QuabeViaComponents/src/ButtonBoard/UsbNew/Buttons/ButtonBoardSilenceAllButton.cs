/*
 * Draws the silence-all button from the stored master volume and forwards presses to the mode's
 * silence-all handler after logging a KPI event.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardSilenceAllButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.SilenceAll;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

            if (buttonBoardService.Storage.MasterVolume < 1)
            {
                packet.bkg_rgb_off = Colors.color_black;
                packet.bkg_rgb_on = Colors.color_purple;

                packet.border_rgb_off = Colors.color_purple;
                packet.border_rgb_on = Colors.color_black;

                packet.line3_text = "All On";
            }
            else
            {
                packet.bkg_rgb_off = Colors.color_purple;
                packet.bkg_rgb_on = Colors.color_purple;

                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;

                packet.line3_text = "All Off";
            }

            packet.text_rgb_off = Colors.color_white;
            packet.text_rgb_on = Colors.color_white;
            packet.line2_text = "Silence";

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            Mapping.LogService.Kpi("Silence All pressed on button board");
            mode.OnSilenceAllPressed(buttonBoardService, isKeyDown);
        }
    }
}
