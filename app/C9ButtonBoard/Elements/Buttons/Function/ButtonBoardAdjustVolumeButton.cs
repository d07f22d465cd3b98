/*
 * Draws the volume-adjust key and reports its presses. Refresh fetches the mapped packet, styles
 * it by whether the board is in AdjustVolume mode and sends it to the mapped page. A press logs a
 * KPI entry and then passes to the mode's handler.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    public class ButtonBoardAdjustVolumeButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.ShoutDownAdjustVolume;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var button = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);
            if(mode == ButtonBoardMode.AdjustVolume)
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
            // Labels are padded with spaces to eight characters.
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
