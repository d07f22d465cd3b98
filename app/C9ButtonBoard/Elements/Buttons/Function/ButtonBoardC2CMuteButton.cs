/*
 * Draws and handles the C2C Mute key. When the dial-tone product is ClickToCall, it shows a purple
 * key whose style follows whether the board is in MuteC2C mode. Otherwise it draws a blank key and
 * forwards presses as empty-key presses. Refresh and OnButtonPressed repeat the same product
 * check, so the key's look and behaviour stay in step. Changing one check without the other would
 * leave a key that looks empty but mutes, or the reverse.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using DrameNix.Common.Components.UserPreferences;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    /// <summary>
    /// Derives from the plain button base rather than the function base used by the other function
    /// keys.
    /// </summary>
    public class ButtonBoardC2CMuteButton : ButtonBoardButtonBase
    {
        public override ButtonType ButtonType => ButtonType.C2CMute;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            // The product is read from the user-preference cache on each call, so a product change
            // shows up on the next Refresh.
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall)
            {
                var button = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);
                // The active style is tied to the MuteC2C mode, with inverted colours and a fast
                // blink.
                if (mode == ButtonBoardMode.MuteC2C)
                {
                    button.bkg_rgb_off = Colors.color_black;
                    button.bkg_rgb_on = Colors.color_purple;
                    button.border_rgb_off = Colors.color_purple;
                    button.border_rgb_on = Colors.color_black;
                    button.blink_rate = 2;
                    button.line3_text = "On      ";
                }
                else
                {
                    button.bkg_rgb_off = Colors.color_purple;
                    button.bkg_rgb_on = Colors.color_purple;
                    button.border_rgb_off = Colors.color_black;
                    button.border_rgb_on = Colors.color_black;
                    // In the inactive style, line3_text is not written, so it keeps whatever
                    // ButtonBox.GetButton put in the packet.
                    button.blink_rate = 10;
                }
                button.line2_text = "C2C Mute";
                button.text_rgb_off = Colors.color_white;
                button.text_rgb_on = Colors.color_white;
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, button);
            }
            else
            {
                // Passes an empty id, as the other conditional function keys do, rather than this
                // mapping's id.
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall)
            {
                // The usage event is logged only when entering from Standard or Menu, so
                // presses while already muted are not counted.
                if (mode.Mode == ButtonBoardMode.Standard || mode.Mode == ButtonBoardMode.Menu)
                {
                    Mapping.LogService.Kpi("C2C BB Mute mode used");
                }
                // Called on both key-down and key-up, and the mode decides what each edge does.
                mode.OnC2CMutePressed(buttonBoardService, isKeyDown);
            }
            else
            {
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
            }
        }
    }
}
