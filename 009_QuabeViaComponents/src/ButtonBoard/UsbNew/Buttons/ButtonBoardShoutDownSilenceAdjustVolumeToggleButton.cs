using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardShoutDownSilenceAdjustVolumeToggleButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.ShoutDownSilenceAdjustVolumeToggle;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

            if (mode == ButtonBoardMode.ShoutDownSilenceAdjustVolume)
            {
                packet.bkg_rgb_off = Colors.color_black;
                packet.bkg_rgb_on = Colors.color_purple;

                packet.border_rgb_off = Colors.color_purple;
                packet.border_rgb_on = Colors.color_black;

                packet.blink_rate = 2;

                packet.line2_text = "Adjust  ";
                packet.line3_text = "Volume  ";
                packet.line4_text = "On      ";
            }
            else if (mode == ButtonBoardMode.ShoutDownSilence)
            {
                packet.bkg_rgb_off = Colors.color_black;
                packet.bkg_rgb_on = Colors.color_purple;

                packet.border_rgb_off = Colors.color_purple;
                packet.border_rgb_on = Colors.color_black;

                packet.blink_rate = 2;

                packet.line2_text = "Silence ";
                packet.line3_text = "Shout   ";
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

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // The KPI entry is written on every call, for key down and key up alike, since
            // isKeyDown is only passed on.
            Mapping.LogService.Kpi("Adjust Volume Silence Shout used");
            mode.OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(buttonBoardService, isKeyDown);
        }
    }
}
