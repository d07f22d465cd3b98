/*
 * Draws and handles the intercom key on the USB button board. Refresh first checks the application
 * type. In the trader application it reads the intercom state cached under the mapping's id, then
 * sends either an empty button or a packet built by GeneratePrintPacket. In any other application
 * type it always sends an empty button with no label. GeneratePrintPacket turns the intercom state
 * flags into background, border, blink and text settings and tags the bottom line with ICM.
 * OnButtonPressed uses the same application-type check, passing presses to the trader base class
 * or to the mode's empty-button handler.
 */
using C9ButtonBoard.Contracts;
using MineTra.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;
using C9StateMachine;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardIntercomButton : ButtonBoardTraderButtonBase
    {
        public override ButtonType ButtonType => ButtonType.Intercom;

        /// <summary>
        /// When no cache entry exists for this id, the empty button still carries the id as its
        /// label. The non-trader branch below passes an empty label instead.
        /// </summary>
        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            if (buttonBoardService.UserPreferenceCacheService.ApplicationType ==
                ApplicationType.Trader)
            {
                var state =
                    buttonBoardService.StateService.GetButtonStateCache<IntercomState>(Mapping.Id);

                if (state == null)
                {
                    buttonBoardService.Device.SendToDevice(Mapping.PageIndex,
                        ButtonBoardEmptyButton.MakeEmptyButton(Mapping.Id,
                            Mapping.ButtonBoxIndex,
                            Mapping.LogService));
                }
                else
                {
                    var packet = GeneratePrintPacket(state,
                        Mapping.ButtonBoxIndex,
                        Mapping.LogService);
                    buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
                }
            }
            else
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex,
                    ButtonBoardEmptyButton.MakeEmptyButton(string.Empty,
                        Mapping.ButtonBoxIndex,
                        Mapping.LogService));
            }
        }

        /// <summary>
        /// Starts from the labelled button returned by ButtonBox.GetButton and overlays colours for
        /// each state. The state checks are separate ifs, not an else chain, so when more than one
        /// flag is set, the later block wins for every field it writes. For example, IsIdle
        /// together with IsURing ends with the URing colours. Fields that a block leaves alone keep
        /// the value GetButton produced, such as blink_rate in the offline, idle and AllBusy cases.
        /// </summary>
        public static clo_packet_button_box_t GeneratePrintPacket(
            TraderButtonStateCache<IntercomState> state,
            int buttonBoxIndex,
            ILogService logService)
        {
            var print = ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);
            if (state.CurrentState.IsOffline)
            {
                print.bkg_rgb_off = Colors.color_black;
                print.bkg_rgb_on = Colors.color_black;
                print.border_rgb_off = Colors.color_grayscale10;
                print.border_rgb_on = Colors.color_grayscale10;
            }

            if (state.CurrentState.IsIdle)
            {
                print.bkg_rgb_off = Colors.color_darkblue;
                print.bkg_rgb_on = Colors.color_darkblue;
                print.border_rgb_off = Colors.color_grayscale10;
                print.border_rgb_on = Colors.color_grayscale10;
            }

            if (state.CurrentState.IsIBusy)
            {
                print.bkg_rgb_off = Colors.color_darkGreen;
                print.bkg_rgb_on = Colors.color_green;
                print.border_rgb_off = Colors.color_black;
                print.border_rgb_on = Colors.color_black;
                print.line1_text = state.Device.ToButtonBoxPacket(false);
                print.blink_rate = 2;
            }

            if (state.CurrentState.IsUBusy)
            {
                // While the intercom is muted, the user-busy colours change from red to amber.
                var bkgOn1 = state.IsIcmMute ? Colors.color_darkAmber : Colors.color_red;
                var bkgOff1 = state.IsIcmMute ? Colors.color_darkAmber_dark : Colors.color_darkRed;

                print.bkg_rgb_off = bkgOff1;
                print.bkg_rgb_on = bkgOn1;
                print.border_rgb_off = Colors.color_black;
                print.border_rgb_on = Colors.color_black;
                print.line1_text = state.Device.ToButtonBoxPacket(false);
                print.blink_rate = 2;
            }

            // Unlike the other busy and ringing states, AllBusy sets no blink rate.
            if (state.CurrentState.IsAllBusy)
            {
                print.bkg_rgb_off = Colors.color_green;
                print.bkg_rgb_on = Colors.color_green;
                print.border_rgb_off = Colors.color_black;
                print.border_rgb_on = Colors.color_black;
                print.line1_text = state.Device.ToButtonBoxPacket(false);
            }

            if (state.CurrentState.IsIRing)
            {
                print.bkg_rgb_off = Colors.color_darkGreen;
                print.bkg_rgb_on = Colors.color_green;
                print.border_rgb_off = Colors.color_black;
                print.border_rgb_on = Colors.color_black;
                print.line1_text = state.Device.ToButtonBoxPacket(false);
                print.blink_rate = 2;
            }

            if (state.CurrentState.IsURing)
            {
                // A priority ring shows salmon instead of red.
                var bkgOn2 = state.IsPriority ? Colors.color_salmon : Colors.color_red;
                var bkgOff2 = state.IsPriority ? Colors.color_salmon_dark : Colors.color_darkRed;

                print.bkg_rgb_off = bkgOff2;
                print.bkg_rgb_on = bkgOn2;
                print.border_rgb_off = Colors.color_black;
                print.border_rgb_on = Colors.color_black;
                print.line1_text = state.Device.ToButtonBoxPacket(false);
                print.blink_rate = 2;
            }


            // Text is white in every state. It is set after all the state blocks, so none of them
            // can change it.
            print.text_rgb_off = Colors.color_white;
            print.text_rgb_on = Colors.color_white;

            if (string.IsNullOrEmpty(print.line4_text))
            {
                print.line4_text = "     ICM";
            }
            else
            {
                print.line4_text = print.line4_text.Substring(0, print.line4_text.Length - 3) + "ICM";
            }

            return print;
        }

        /// <summary>
        /// Non-trader applications treat this key as empty, which matches what Refresh draws for
        /// them.
        /// </summary>
        public override void OnButtonPressed(IButtonBoardService buttonBoardService,
            IButtonBoardMode mode,
            bool isKeyDown)
        {
            if (buttonBoardService.UserPreferenceCacheService.ApplicationType ==
                ApplicationType.Trader)
            {
                base.OnButtonPressed(buttonBoardService, mode, isKeyDown);
            }
            else
            {
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
            }
        }
    }
}
