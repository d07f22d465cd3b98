/*
 * Renders and handles the playback button only while audio history is enabled in the general user
 * preferences; otherwise it draws an empty button and treats presses as empty. While history is
 * enabled, the button's look follows the storage Replaying flag, and presses go to the mode's
 * OnPlaybackPressed along with the button itself.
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
    public class ButtonBoardPlaybackButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.PlaybackCall;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            if (buttonBoardService.UserPreferenceCacheService.General.AudioHistoryEnable)
            {
                var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

                // While replaying, blink rate 2 alternates a dark red off background with a purple
                // on background, so the two phases differ only in this state; otherwise blink rate
                // 10 keeps purple in both phases with a grayscale10 border.
                if (buttonBoardService.Storage.Replaying)
                {
                    packet.blink_rate = 2;
                    packet.bkg_rgb_off = Colors.color_darkRed;
                    packet.bkg_rgb_on = Colors.color_purple;
                    packet.border_rgb_off = Colors.color_black;
                    packet.border_rgb_on = Colors.color_black;
                }
                else
                {
                    packet.blink_rate = 10;
                    packet.bkg_rgb_off = Colors.color_purple;
                    packet.bkg_rgb_on = Colors.color_purple;
                    packet.border_rgb_off = Colors.color_grayscale10;
                    packet.border_rgb_on = Colors.color_grayscale10;
                }

                packet.text_rgb_off = Colors.color_white;
                packet.text_rgb_on = Colors.color_white;

                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
            }
            else
            {
                // Disabled history sends the shared empty-button packet, with an empty string as
                // its label.
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // Logged before the preference check, so presses are counted even when history is
            // disabled, and on key up as well.
            Mapping.LogService.Kpi("Replay used", Array.Empty<Loggers>());

            if (buttonBoardService.UserPreferenceCacheService.General.AudioHistoryEnable)
                mode.OnPlaybackPressed(this, buttonBoardService, isKeyDown);
            else
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
        }
    }
}
