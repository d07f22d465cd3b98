using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using C9Logging.Contracts;
using System;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    /// <summary>
    /// Lines 2 and 3 always read "Silence Shout"; line 4 shows "On" only in ShoutDownSilence mode.
    /// </summary>
    public class ButtonBoardShoutDownSilenceButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.ShoutDownSilence;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

            // This checks the same Silence mode value as the toggle key, so in that mode both keys
            // take the blinking active look.
            if (mode == ButtonBoardMode.Silence)
            {
                packet.bkg_rgb_off = Colors.color_black;
                packet.bkg_rgb_on = Colors.color_purple;
                packet.border_rgb_off = Colors.color_purple;
                packet.border_rgb_on = Colors.color_black;
                packet.blink_rate = 2;
                // Outside silence mode, line 4 is not set here, so it keeps the value from
                // GetButton.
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
        
        /// <summary>
        /// Each call is logged as usage and passed on with its isKeyDown flag unchanged; what
        /// silencing does is left to the mode.
        /// </summary>
        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            Mapping.LogService.Kpi("Silence Shout used", Array.Empty<Loggers>());
            mode.OnSilenceShoutPressed(buttonBoardService, isKeyDown);
        }
    }
}
