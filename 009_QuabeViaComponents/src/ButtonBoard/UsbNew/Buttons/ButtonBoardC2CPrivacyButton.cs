/*
 * Draws and handles the C2C privacy key. The key is live only when three cached preferences agree:
 * the dial plan product is C2C, PBX IsPrivacyOn equals the string "1", and the PBX provider is
 * exactly "CiscoCallManager". Refresh and OnButtonPressed test the same condition, so a key drawn
 * empty also sends its presses to the empty-button handler.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Common.Components.UserPreferences;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardC2CPrivacyButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType
        {
            get { return ButtonType.C2CPrivacy; }
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // The KPI event is recorded before the condition is checked, so it is logged even when
            // the press falls through to the empty-button handler.
            Mapping.LogService.Kpi("C2C Privacy used");
            // Both string tests use ordinal equality, so a value such as "true" or
            // "CISCOCALLMANAGER" fails and the key behaves as empty.
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.C2C
                && buttonBoardService.UserPreferenceCacheService.Pbx.IsPrivacyOn == "1"
                && buttonBoardService.UserPreferenceCacheService.Pbx.Provider == "CiscoCallManager")
            {
                mode.OnC2CPrivacyPressed(buttonBoardService, isKeyDown);
            }
            else
            {
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
            }
        }

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.C2C
                && buttonBoardService.UserPreferenceCacheService.Pbx.IsPrivacyOn == "1"
                && buttonBoardService.UserPreferenceCacheService.Pbx.Provider == "CiscoCallManager")
            {
                var button = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);
                button.bkg_rgb_off = Colors.color_purple;
                button.bkg_rgb_on = Colors.color_purple;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 10;
                button.line2_text = "C2C Priv";
                // Line three reads "   On  " (7 characters) or "   Off  " (8 characters),
                // depending on the stored privacy flag.
                button.line3_text = "   " + (buttonBoardService.Storage.IsC2CPrivacyOn ? "On" : "Off") + "  ";

                button.text_rgb_off = Colors.color_white;
                button.text_rgb_on = Colors.color_white;

                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, button);
            }
            else
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex,
                    ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }
    }
}
