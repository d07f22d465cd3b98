/*
 * Shows the ring-down privacy key and routes its presses, both gated on the user's PrivacyDefault
 * preference being above zero. With the gate open, Refresh labels the key "RD Priv", picks a
 * blinking or steady purple look by whether the board is in RingDownPrivacy mode, and sends it to
 * the mapped page; with it closed, an empty button with no label is sent instead. OnButtonPressed
 * passes the key itself to the mode's privacy handler, or sends the press to the empty-button
 * handler when the gate is closed.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    public class ButtonBoardRingDownPrivacyButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.RingDownPrivacy;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            // A PrivacyDefault of zero or below hides the key; this same check gates both Refresh
            // and OnButtonPressed.
            if (buttonBoardService.UserPreferenceCacheService.General.PrivacyDefault > 0)
            {
                // The label is the fixed text "RD Priv", not Mapping.Id.
                var packet = ButtonBox.GetButton("RD Priv", Mapping.ButtonBoxIndex, Mapping.LogService);

                // In Privacy mode, the key blinks fast and swaps background and border between
                // phases.
                if (mode == ButtonBoardMode.RingDownPrivacy)
                {
                    packet.bkg_rgb_off = Colors.color_black;
                    packet.bkg_rgb_on = Colors.color_purple;
                    packet.border_rgb_off = Colors.color_purple;
                    packet.border_rgb_on = Colors.color_black;
                    packet.blink_rate = 2;
                }
                else
                {
                    // Outside privacy mode the key is steady purple with a black border, the same
                    // idle look the Index key has in Standard mode.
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
            else
            {
                // An empty button is sent rather than nothing, so an earlier "RD Priv" drawing is
                // overwritten once the preference drops to zero.
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }
        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            if (buttonBoardService.UserPreferenceCacheService.General.PrivacyDefault > 0)
                mode.OnRingDownPrivacyPressed(this, buttonBoardService, isKeyDown);
            else
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
        }
    }
}
