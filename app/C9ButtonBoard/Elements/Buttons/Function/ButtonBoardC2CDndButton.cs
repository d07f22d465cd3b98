/*
 * Refresh draws the do-not-disturb key from three inputs: the dial-tone product in user
 * preferences, whether the PBX is registered and the stored DnD flag. Presses are routed by the
 * same product check, so a key drawn empty also behaves as empty.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using DrameNix.Common.Components.UserPreferences;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    /// <summary>
    /// Shown only for the ClickToCall dial-tone product; otherwise it draws and behaves as an empty
    /// key.
    /// </summary>
    public class ButtonBoardC2CDndButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.C2CDnd;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var button = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);
            button.line2_text = "C2C";
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall)
            {
                // While the PBX is not registered, the key is black with a gray border and reads
                // DnD without a state, and its blink rate is left as fetched.
                if (!buttonBoardService.Storage.IsPbxRegistered)
                {
                    button.bkg_rgb_off = Colors.color_black;
                    button.bkg_rgb_on = Colors.color_black;
                    button.border_rgb_off = Colors.color_grayscale10;
                    button.border_rgb_on = Colors.color_grayscale10;
                    button.text_rgb_off = Colors.color_white;
                    button.text_rgb_on = Colors.color_white;
                    button.line3_text = "DnD";
                }
                else
                {
                    button.bkg_rgb_off = Colors.color_purple;
                    button.bkg_rgb_on = Colors.color_purple;
                    button.border_rgb_off = Colors.color_black;
                    button.border_rgb_on = Colors.color_black;
                    button.blink_rate = 10;
                    button.text_rgb_off = Colors.color_white;
                    button.text_rgb_on = Colors.color_white;
                    button.line2_text = "C2C";
                    button.line3_text = buttonBoardService.Storage.IsC2CDnD ? "DnD-On  " : "DnD-Off ";
                }
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, button);
            }
            else
            {
                // Uses an empty id rather than the mapped one when fetching the blank packet, with
                // the mapped box index and page.
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // Must match the Refresh condition so that what the key shows and what a press does
            // agree.
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall)
            {
                mode.OnC2CDndPressed(buttonBoardService, isKeyDown);
            }
            else
            {
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
            }
        }
    }
}
