/*
 * Draws the Adjust Volume key on the button board and handles its presses. Refresh gets a packet
 * from ButtonBox for this mapping, styles it by whether the board is in AjV mode, and sends it to
 * the mapped page. OnButtonPressed logs a KPI event and passes the press to the current mode
 * object, which decides what happens.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardAdjustVolumeButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType
        {
            get { return ButtonType.AdjustVolume; }
        }

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var button = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

            // In AjV mode, purple and black swap between the off and on states, blink_rate is 2
            // and line four reads "On". In any other mode, both states are solid purple,
            // blink_rate is 10, and line four keeps whatever GetButton supplied.
            if (mode == ButtonBoardMode.AjV)
            {
                button.bkg_rgb_off = Colors.color_black;
                button.bkg_rgb_on = Colors.color_purple;
                button.border_rgb_off = Colors.color_purple;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 2;
                button.line4_text = "On      ";
            }
            else
            {
                button.bkg_rgb_off = Colors.color_purple;
                button.bkg_rgb_on = Colors.color_purple;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 10;
            }

            button.line2_text = "Adjust  ";
            button.line3_text = "Volume  ";

            button.text_rgb_off = Colors.color_white;
            button.text_rgb_on = Colors.color_white;

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, button);
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            Mapping.LogService.Kpi("Adjust Volume used");
            mode.OnAdjustVolumePressed(buttonBoardService, isKeyDown);
        }
    }
}
