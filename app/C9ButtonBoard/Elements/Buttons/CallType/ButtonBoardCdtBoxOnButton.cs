/*
 * Draws the box-on dial-tone button on the button board. Refresh looks up the button's cached call
 * state by its mapping id. It sends a blank button when no state of the expected type is cached;
 * otherwise it sends the packet built by GeneratePrintPacket. That method starts from a labelled
 * base button and runs two separate state checks, so a match in the second check overwrites the
 * colours set by the first.
 */
namespace C9ButtonBoard.Elements.Buttons.CallType
{
    using Cache;
    using Contracts;
    using Contracts.Services;
    using Contracts.USB;
    using C9Logging.Contracts;
    using MineTra.Components.Gateway;

    public class ButtonBoardCdtBoxOnButton : ButtonBoardCdtButtonBase
    {
        public override ButtonType ButtonType => ButtonType.CdtBoxOn;

        public override void Refresh(IButtonBoardService buttonBoardService, Contracts.Modes.ButtonBoardMode mode)
        {
            // The as-cast gives null both when nothing is cached for this id and when the cached
            // entry is some other cache type; both cases take the blank-button path.
            var state = buttonBoardService.StateService.GetButtonStateCache<C9StateMachine.CdtState>(Mapping.Id) as CloudDialToneBoxOnButtonStateCache;
            if (state == null)
            {
                // An empty label at the same page and box index replaces whatever was drawn there
                // before.
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
                return;
            }

            var burnPacket = GeneratePrintPacket(state, buttonBoardService, Mapping.ButtonBoxIndex, Mapping.LogService);
            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, burnPacket);
        }

        public static clo_packet_button_box_t GeneratePrintPacket(CloudDialToneBoxOnButtonStateCache state, IButtonBoardService buttonBoardService, int buttonBoxIndex, ILogService logService)
        {
            var burnPacket = ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);

            // Set accented text
            burnPacket.text_rgb_off = Colors.color_white;
            burnPacket.text_rgb_on = Colors.color_white;
            burnPacket.line4_text = "  BOX-ON";

            // Checked first, so an unregistered button stays black even when the state is active
            // or IBusy; only the second check below can recolour it.
            if (!buttonBoardService.Storage.IsCdtRegistered)
            {
                burnPacket.bkg_rgb_off = Colors.color_black;
                burnPacket.bkg_rgb_on = Colors.color_black;
                burnPacket.border_rgb_off = Colors.color_grayscale10;
                burnPacket.border_rgb_on = Colors.color_grayscale10;
            }
            else if (state.CurrentState.IsActive)
            {
                burnPacket.bkg_rgb_off = Colors.color_darkblue;
                burnPacket.bkg_rgb_on = Colors.color_darkblue;
                burnPacket.border_rgb_off = Colors.color_grayscale10;
                burnPacket.border_rgb_on = Colors.color_grayscale10;
            }
            else if (state.CurrentState.IsIBusy)
            {
                // Off and on colours here are the reverse of the initiated and ringing case below,
                // where off is green and on is dark green.
                burnPacket.bkg_rgb_off = Colors.color_darkGreen;
                burnPacket.bkg_rgb_on = Colors.color_green;
                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;
                burnPacket.blink_rate = 2;
                burnPacket.line1_text = state.Device.ToButtonBoxPacket();
            }

            // This is a new if rather than a continuation of the chain above. For example, an
            // unregistered button in IRing first gets black, then is redrawn green and blinking
            // here.
            if (state.CurrentState.IsInitiated || state.CurrentState.IsPreRing || state.CurrentState.IsIRing)
            {
                burnPacket.bkg_rgb_off = Colors.color_green;
                burnPacket.bkg_rgb_on = Colors.color_darkGreen;
                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;
                burnPacket.blink_rate = 2;
                burnPacket.line1_text = state.Device.ToButtonBoxPacket();
            }
            else if (state.CurrentState.IsPeerInitiated || state.CurrentState.IsPeerPreRing || state.CurrentState.IsPeerRing)
            {
                // Remote-side call states use their own green so they can be told apart from local
                // ones.
                var bkg_rgb_on = Colors.color_kaitoke_green;
                var bkg_rgb_off = Colors.color_kaitoke_green_dark;
                burnPacket.bkg_rgb_off = bkg_rgb_off;
                burnPacket.bkg_rgb_on = bkg_rgb_on;

                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;

                // Remote states blink only when the user's general preferences allow it; otherwise
                // they show a steady colour.
                if (buttonBoardService.UserPreferenceCacheService.General.EnableRemoteActiveButtonFlashing)
                {
                    burnPacket.blink_rate = 2;
                }

                burnPacket.line1_text = state.Device.ToButtonBoxPacket();
            }
            else if (state.CurrentState.IsAllBusy)
            {
                burnPacket.bkg_rgb_off = Colors.color_green;
                burnPacket.bkg_rgb_on = Colors.color_green;
                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;
                burnPacket.line1_text = state.Device.ToButtonBoxPacket();
            }
            else if (state.CurrentState.IsURing)
            {
                // The priority flag only swaps red for salmon; URing and UBusy are otherwise set
                // the same way.
                var bkg_rgb_on = state.IsPriority ? Colors.color_salmon : Colors.color_red;
                var bkg_rgb_off = state.IsPriority ? Colors.color_salmon_dark : Colors.color_darkRed;
                burnPacket.bkg_rgb_off = bkg_rgb_off;
                burnPacket.bkg_rgb_on = bkg_rgb_on;
                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;
                burnPacket.blink_rate = 2;
                burnPacket.line1_text = state.Device.ToButtonBoxPacket();
            }
            else if (state.CurrentState.IsUBusy)
            {
                var bkg_rgb_on = state.IsPriority ? Colors.color_salmon : Colors.color_red;
                var bkg_rgb_off = state.IsPriority ? Colors.color_salmon_dark : Colors.color_darkRed;
                burnPacket.bkg_rgb_off = bkg_rgb_off;
                burnPacket.bkg_rgb_on = bkg_rgb_on;
                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;
                burnPacket.line1_text = state.Device.ToButtonBoxPacket();
                burnPacket.blink_rate = 2;
            }

            return burnPacket;
        }
    }
}
