/*
 * Shows a purple CONF key and routes its presses to the mode's conference handler. This happens
 * only when the dial-tone product is CloudDialTone and the PBX conference type is 1; under any
 * other settings the key is drawn and handled as an empty key.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Pbx;
using DrameNix.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardConferenceButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.FunctButtonConferenceButton;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            // Both conditions must hold; either preference alone leaves the key blank.
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CloudDialTone && buttonBoardService.UserPreferenceCacheService.Pbx.ConferenceType == 1)
            {
                // The label is the fixed text CONF rather than Mapping.Id. Background and border
                // are the same for both lit states, and blink_rate is set to 10.
                clo_packet_button_box_t button = ButtonBox.GetButton("CONF", Mapping.ButtonBoxIndex, Mapping.LogService);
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
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }

        /// <summary>
        /// isKeyDown is passed unchanged to whichever mode handler is chosen.
        /// </summary>
        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // The press checks the product and the conference type, as Refresh does, and is
            // handled as an empty key otherwise.
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CloudDialTone && buttonBoardService.UserPreferenceCacheService.Pbx.ConferenceType == 1)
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
