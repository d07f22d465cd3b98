/*
 * Draws and handles the C2C Privacy key. While the combined settings check holds, it shows the
 * stored privacy flag as On or Off and passes presses to the mode's privacy handler. Otherwise it
 * is drawn blank and presses go to the empty-key handler. The check is written out twice, in
 * OnButtonPressed and Refresh, and the two copies must match.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using DrameNix.Common.Components.UserPreferences;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    /// <summary>
    /// All three conditions must hold for the key to be shown or active: ClickToCall product, privacy
    /// setting "1" and the CiscoCallManager provider.
    /// </summary>
    public class ButtonBoardC2CPrivacyButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.C2CPrivacy;

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // Logged before the check, so presses on a key that acts as empty are counted too.
            Mapping.LogService.Kpi("C2C Privacy used");
            // The settings are strings compared exactly with ==, so a value such as "true" or
            // "01", a different letter case, or a null fails the check and the key acts as empty.
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall && buttonBoardService.UserPreferenceCacheService.Pbx.IsPrivacyOn == "1" && buttonBoardService.UserPreferenceCacheService.Pbx.Provider == "CiscoCallManager")
            {
                mode.OnC2CPrivacyPressed(buttonBoardService, isKeyDown);
            }
            else
            {
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
            }
        }

        /// <summary>
        /// The mode argument is not read here. The On/Off text comes from Storage.IsC2CPrivacyOn,
        /// so the key shows a new flag value only when Refresh runs again.
        /// </summary>
        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall && buttonBoardService.UserPreferenceCacheService.Pbx.IsPrivacyOn == "1" && buttonBoardService.UserPreferenceCacheService.Pbx.Provider == "CiscoCallManager")
            {
                var button = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

                button.bkg_rgb_off = Colors.color_purple;
                button.bkg_rgb_on = Colors.color_purple;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                // Uses a steady purple style with no blinking state.
                button.blink_rate = 10;
                button.line2_text = "C2C Priv";
                // Pads to eight characters: "   On  " is seven and "   Off  " is eight.
                button.line3_text = "   " + (buttonBoardService.Storage.IsC2CPrivacyOn ? "On" : "Off") + "  ";
                button.text_rgb_off = Colors.color_white;
                button.text_rgb_on = Colors.color_white;
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, button);
            }
            else
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }
    }
}
