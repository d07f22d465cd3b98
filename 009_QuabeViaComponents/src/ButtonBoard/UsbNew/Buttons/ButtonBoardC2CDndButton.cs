/*
 * Draws and handles the C2C do-not-disturb key. Refresh and OnButtonPressed both first check that
 * the cached general preference selects the C2C dial plan product. If it does not, the key is
 * drawn as an empty button and presses go to the mode's empty-button handler, so what is shown and
 * what a press does match. When C2C is selected, the look depends on PBX registration and the
 * stored DnD flag.
 */
using C9ButtonBoard.Contracts;
using DrariRia.Enums;
using DrameNix.Common.Components.UserPreferences;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardC2CDndButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType
        {
            get { return ButtonType.C2CDnd; }
        }

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var button = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);
            button.line2_text = "C2C";
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.C2C)
            {
                // Without PBX registration, the key gets a black background, a grayscale10 border
                // and a plain "DnD" label whatever the stored DnD flag says. blink_rate is not set
                // in this branch.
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
                    // Both labels are padded to eight characters; for example, "DnD-Off " is seven
                    // letters plus one space.
                    button.line3_text = buttonBoardService.Storage.IsC2CDnD ? "DnD-On  " : "DnD-Off ";
                }

                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, button);
            }
            else
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex,
                    ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // This is the same product test as in Refresh. If it passes, the mode object decides
            // what the press does.
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.C2C)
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
