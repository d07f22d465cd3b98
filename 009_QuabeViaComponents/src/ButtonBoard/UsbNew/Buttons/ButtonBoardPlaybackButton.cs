/*
 * Draws the audio playback key and routes its presses. Refresh and OnButtonPressed both depend on
 * the AudioHistoryEnable preference. When it is off, the key is drawn and handled as empty. When
 * it is on, Refresh shows a purple key whose look depends on the storage Replaying flag, and
 * presses go to the mode's playback handler.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardPlaybackButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.Playback;

        public override void Refresh(IButtonBoardService buttonBoardService,
            ButtonBoardMode mode)
        {
            if (buttonBoardService.UserPreferenceCacheService.General.AudioHistoryEnable)
            {
                var print = ButtonBox.GetButton(Mapping.Id,
                    Mapping.ButtonBoxIndex,
                    Mapping.LogService);

                // During replay the key blinks at rate 2 between dark red and purple with a black
                // border. When not replaying, it uses blink rate 10 on solid purple with a grey
                // border.
                if (buttonBoardService.Storage.Replaying)
                {
                    print.blink_rate = 2;
                    print.bkg_rgb_off = Colors.color_darkRed;
                    print.bkg_rgb_on = Colors.color_purple;
                    print.border_rgb_off = Colors.color_black;
                    print.border_rgb_on = Colors.color_black;
                }
                else
                {
                    print.blink_rate = 10;
                    print.bkg_rgb_off = Colors.color_purple;
                    print.bkg_rgb_on = Colors.color_purple;
                    print.border_rgb_off = Colors.color_grayscale10;
                    print.border_rgb_on = Colors.color_grayscale10;
                }

                print.text_rgb_off = Colors.color_white;
                print.text_rgb_on = Colors.color_white;

                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, print);
            }
            else
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex,
                    ButtonBoardEmptyButton.MakeEmptyButton(string.Empty,
                        Mapping.ButtonBoxIndex,
                        Mapping.LogService));
            }
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService,
            IButtonBoardMode mode,
            bool isKeyDown)
        {
            // Logged before the preference check, so presses are counted even when audio history
            // is disabled and the key acts as empty.
            Mapping.LogService.Kpi("Replay used");
            if (buttonBoardService.UserPreferenceCacheService.General.AudioHistoryEnable)
            {
                mode.OnPlaybackPressed(this, buttonBoardService, isKeyDown);
            }
            else
            {
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
            }
        }
    }
}
