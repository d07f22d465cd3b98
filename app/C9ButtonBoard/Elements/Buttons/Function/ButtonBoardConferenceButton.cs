/*
 * Draws the conference key and routes its presses, both gated on the same two preference values:
 * the dial-tone product and the PBX conference type. When either check fails, the key is drawn and
 * treated as empty.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using DrameNix.Common.Components.UserPreferences;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    /// <summary>
    /// Shown only for ClickToCall with conference type 1.
    /// </summary>
    public class ButtonBoardConferenceButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.Conference;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            // Both conditions must hold; for example, ClickToCall with conference type 2 falls to
            // the empty branch.
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall && buttonBoardService.UserPreferenceCacheService.Pbx.ConferenceType == 1)
            {
                // Fetches by the fixed id CONF instead of Mapping.Id, so the key's content does
                // not depend on the mapped id; no text lines are set here, only colours and blink
                // rate.
                var button = ButtonBox.GetButton("CONF", Mapping.ButtonBoxIndex, Mapping.LogService);

                button.bkg_rgb_off = Colors.color_purple;
                button.bkg_rgb_on = Colors.color_purple;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 10;
                button.text_rgb_off = Colors.color_white;
                button.text_rgb_on = Colors.color_white;
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, button);
            }
            else
            {
                // As with the C2C key, the fallback fetches with an empty id and uses the mapped
                // box index and page.
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }

        /// <summary>
        /// Checks the product and the conference type, as Refresh does, and handles the press as an
        /// empty key otherwise.
        /// </summary>
        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall && buttonBoardService.UserPreferenceCacheService.Pbx.ConferenceType == 1)
            {
                mode.OnConferencePressed(buttonBoardService, isKeyDown);
            }
            else
            {
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
            }
        }
    }
}
