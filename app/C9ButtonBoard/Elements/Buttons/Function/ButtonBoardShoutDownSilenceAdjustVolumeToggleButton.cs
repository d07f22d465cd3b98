/*
 * Draws one key that reflects whether the board is in AdjustVolume mode, Silence mode or neither,
 * and hands its presses to the active mode after logging a usage count. Refresh starts from the
 * packet for the mapped Id, overrides colours, blink rate and text for the current mode, then
 * forces white text and sends the packet to the mapped page. The two active modes share the same
 * fast black and purple blink and differ only in their label.
 */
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
    /// A single key that shows whichever of the two shout-down modes is active, Adjust Volume or
    /// Silence.
    /// </summary>
    public class ButtonBoardShoutDownSilenceAdjustVolumeToggleButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.ShoutDownSilenceAdjustVolumeToggle;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

            // Every mode branch sets all three text lines to the same eight-character padded
            // width.
            if (mode == ButtonBoardMode.AdjustVolume)
            {
                packet.bkg_rgb_off = Colors.color_black;
                packet.bkg_rgb_on = Colors.color_purple;
                packet.border_rgb_off = Colors.color_purple;
                packet.border_rgb_on = Colors.color_black;
                packet.blink_rate = 2;
                // Background and border swap between the blink phases, so the key alternates
                // purple on black and black on purple.
                packet.line2_text = "Adjust  ";
                packet.line3_text = "Volume  ";
                packet.line4_text = "On      ";
            }
            else if (mode == ButtonBoardMode.Silence)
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
                // In any other mode no text lines are set, so the key keeps whatever text
                // GetButton produced for the mapped Id, shown with the steady idle purple look.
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
        
        /// <summary>
        /// The usage count is logged on every call, whatever isKeyDown is, before the mode decides
        /// what the press does.
        /// </summary>
        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // Pressing only logs usage and passes the press on; moving between the two modes is
            // left to the active mode.
            Mapping.LogService.Kpi("Adjust Volume Silence Shout used", Array.Empty<Loggers>());
            mode.OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(buttonBoardService, isKeyDown);
        }
    }
}
