using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using C9Logging.Contracts;
using MineTra.Components.Gateway;
using C9StateMachine;

namespace C9ButtonBoard.Elements.Buttons.CallType
{
    public class ButtonBoardRingDownButton : ButtonBoardTraderButtonBase
    {
        public override ButtonType ButtonType => ButtonType.RingDown;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var stateCache = buttonBoardService.StateService.GetButtonStateCache<RingDownState>(Mapping.Id);
            // A missing cache produces a blank button and an early return, so GeneratePrintPacket
            // is never called from here with a null state.
            if (stateCache == null)
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex,
                    ButtonBoardEmptyButton.MakeEmptyButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService));
                return;
            }

            var outPacket = GeneratePrintPacket(stateCache, Mapping.ButtonBoxIndex, Mapping.LogService,
                buttonBoardService);
            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, outPacket);
        }

        public static clo_packet_button_box_t GeneratePrintPacket(ITraderButtonStateCache<RingDownState> state,
            int buttonBoxIndex, ILogService logService,
            IButtonBoardService buttonBoardService)
        {
            var printBtn = ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);

            // Offline and Idle are exclusive and share the same layout. Offline is black and Idle
            // is dark blue, and both carry the RD tag.
            if (state.CurrentState.IsOffline)
            {
                printBtn.bkg_rgb_off = Colors.color_black;
                printBtn.bkg_rgb_on = Colors.color_black;

                printBtn.border_rgb_off = Colors.color_grayscale10;
                printBtn.border_rgb_on = Colors.color_grayscale10;

                printBtn.line1_text = state.IsPrivate ? "      P " : "";

                if (string.IsNullOrEmpty(printBtn.line4_text))
                    printBtn.line4_text = "      RD";
                else
                    printBtn.line4_text = printBtn.line4_text.Substring(0, printBtn.line4_text.Length - 2) + "RD";
            }
            else if (state.CurrentState.IsIdle)
            {
                printBtn.bkg_rgb_off = Colors.color_darkblue;
                printBtn.bkg_rgb_on = Colors.color_darkblue;

                printBtn.border_rgb_off = Colors.color_grayscale10;
                printBtn.border_rgb_on = Colors.color_grayscale10;

                printBtn.line1_text = state.IsPrivate ? "      P " : "";

                if (string.IsNullOrEmpty(printBtn.line4_text))
                    printBtn.line4_text = "      RD";
                else
                    printBtn.line4_text = printBtn.line4_text.Substring(0, printBtn.line4_text.Length - 2) + "RD";
            }

            if (state.CurrentState.IsURing)
            {
                ushort inColor;
                ushort outColor;

                // Priority ringing uses the salmon pair instead of red. In both cases the darker
                // shade is the off colour, so blink rate 2 alternates dark and light.
                if (state.IsPriority)
                {
                    inColor = Colors.color_salmon;
                    outColor = Colors.color_salmon_dark;
                }
                else
                {
                    inColor = Colors.color_red;
                    outColor = Colors.color_darkRed;
                }

                printBtn.bkg_rgb_off = outColor;
                printBtn.bkg_rgb_on = inColor;

                printBtn.border_rgb_off = Colors.color_black;
                printBtn.border_rgb_on = Colors.color_black;
                printBtn.blink_rate = 2;

                printBtn.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }

            // AllBusy and GRing show solid green and set no blink rate, so any blink set by the
            // URing block above stays.
            if (state.CurrentState.IsAllBusy || state.CurrentState.IsGRing)
            {
                printBtn.bkg_rgb_off = Colors.color_green;
                printBtn.bkg_rgb_on = Colors.color_green;

                printBtn.border_rgb_off = Colors.color_black;
                printBtn.border_rgb_on = Colors.color_black;

                printBtn.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }

            if (state.CurrentState.IsIRing)
            {
                printBtn.bkg_rgb_off = Colors.color_green;
                printBtn.bkg_rgb_on = Colors.color_darkGreen;

                printBtn.border_rgb_off = Colors.color_black;
                printBtn.border_rgb_on = Colors.color_black;

                printBtn.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
                printBtn.blink_rate = 2;
            }

            if (state.CurrentState.IsUBusy || state.CurrentState.IsPRing)
            {
                ushort inColor;
                ushort outColor;

                inColor = Colors.color_kaitoke_green;
                outColor = Colors.color_kaitoke_green_dark;

                printBtn.bkg_rgb_off = outColor;
                printBtn.bkg_rgb_on = inColor;

                printBtn.border_rgb_off = Colors.color_black;
                printBtn.border_rgb_on = Colors.color_black;
                // The user preference decides whether this state flashes. When it is off, the
                // blink rate stays as the base packet or an earlier block left it.
                if (buttonBoardService.UserPreferenceCacheService.General.EnableRemoteActiveButtonFlashing)
                    printBtn.blink_rate = 2;
                printBtn.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }

            if (state.CurrentState.IsUHold)
            {
                printBtn.bkg_rgb_off = Colors.color_brown;
                printBtn.bkg_rgb_on = Colors.color_lightBrown;

                printBtn.border_rgb_off = Colors.color_black;
                printBtn.border_rgb_on = Colors.color_black;
                printBtn.blink_rate = 2;

                printBtn.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }

            // IHold is checked last, so when it is set, its yellow scheme and blink replace those
            // of every earlier block.
            if (state.CurrentState.IsIHold)
            {
                printBtn.bkg_rgb_off = Colors.color_yellow;
                printBtn.bkg_rgb_on = Colors.color_yellow;

                printBtn.border_rgb_off = Colors.color_black;
                printBtn.border_rgb_on = Colors.color_black;

                printBtn.blink_rate = 2;
                printBtn.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }

            // White text is applied after every state block, so it holds in every case.
            printBtn.text_rgb_off = Colors.color_white;
            printBtn.text_rgb_on = Colors.color_white;

            return printBtn;
        }
    }
}
