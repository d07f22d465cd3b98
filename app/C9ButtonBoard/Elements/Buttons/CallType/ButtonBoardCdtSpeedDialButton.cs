/*
 * Draws a cloud-dial-tone speed-dial button. Refresh looks up the state cache for the mapped id,
 * builds a device packet from its label and sends it to the mapping's page. The packet first gets
 * layered defaults: white text, a CDT footer, black and grey colours when CDT is not registered,
 * and BOX-ON text. A single else-if chain then picks colours, blink rate and caller text from the
 * call state, and earlier branches take precedence. When no cache of the expected type exists, an
 * empty button is sent instead.
 */
namespace C9ButtonBoard.Elements.Buttons.CallType;

using MineTra.Components.Gateway;
using C9StateMachine;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Elements.Buttons.Cache;

public class ButtonBoardCdtSpeedDialButton : ButtonBoardCdtButtonBase
{
    public override ButtonType ButtonType => ButtonType.CdtSpeedDial;

    public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
    {
        // Get the state cache.
        CloudDialToneSpeedDialTraderButtonStateCache? stateCache = buttonBoardService.StateService.GetButtonStateCache<CdtState>(Mapping.Id) as CloudDialToneSpeedDialTraderButtonStateCache;
        // The as-cast gives null both when no cache exists for this id and when the cache is of
        // another type, so either case ends here with an empty, unlabelled button.
        if (stateCache == null)
        {
            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            return;
        }

        // Get the button box button.
        clo_packet_button_box_t packet = ButtonBox.GetButton(stateCache.Label, Mapping.ButtonBoxIndex, Mapping.LogService);

        // Default to on-line.
        packet.text_rgb_off = Colors.color_white;
        packet.text_rgb_on = Colors.color_white;
        // No later branch writes any other footer, so every drawn CDT button shows this one.
        packet.line4_text = "     CDT";

        // If the CDT is not registered show a black button with grey outline
        if (!buttonBoardService.Storage.IsCdtRegistered)
        {
            // These colours last while the button is free and not requesting, or when no later
            // branch matches; every other later branch sets background and border again.
            packet.bkg_rgb_off = Colors.color_black;
            packet.bkg_rgb_on = Colors.color_black;
            packet.border_rgb_off = Colors.color_grayscale10;
            packet.border_rgb_on = Colors.color_grayscale10;
            packet.line4_text = "     CDT";
        }

        // Box annunciation overrides state.
        if (stateCache.AlwaysBoxOn)
        {
            // Only paths that never write line1_text keep this label: no underlying call, or a
            // state that none of the branches below matches. Every other branch replaces it with
            // the device text.
            packet.line1_text = "  BOX-ON";
        }

        // Do box off first.
        if (!stateCache.HasUnderlying)
        {
            // It's just off but requesting is slow blinking green, so we display that before off.
            if (stateCache.IsRequesting)
            {
                packet.bkg_rgb_off = Colors.color_green;
                packet.bkg_rgb_on = Colors.color_darkGreen;
                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;
                packet.blink_rate = 2;
            }
            else if (buttonBoardService.Storage.IsCdtRegistered)
            {
                // A registered CDT with nothing underway shows dark blue with a grey border; when
                // CDT is unregistered this branch is skipped and the black colours set above stay.
                packet.bkg_rgb_off = Colors.color_darkblue;
                packet.bkg_rgb_on = Colors.color_darkblue;
                packet.border_rgb_off = Colors.color_grayscale10;
                packet.border_rgb_on = Colors.color_grayscale10;
            }
        }
        // The bkg color is used for the 10 on highest priority e.g. 1 Initiated plus 2 Holds will result in the initiated button being on.
        else if (stateCache.CurrentState.IsInitiated || stateCache.CurrentState.IsPreRing || stateCache.CurrentState.IsIRing || stateCache.CurrentState.IsGRing)
        {
            // Branch order sets precedence, and these own-side initiated or ringing states win
            // over the peer, hold, busy, held, U-ring and U-busy states. For example, a state that
            // is both IsIRing and IsIHold shows blinking green here.
            packet.bkg_rgb_off = Colors.color_green;
            packet.bkg_rgb_on = Colors.color_darkGreen;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            packet.blink_rate = 2;
            // Caller text comes from the cached device, with the cache's IsPrivate flag passed to
            // the conversion.
            packet.line1_text = stateCache.Device.ToButtonBoxPacket(stateCache.IsPrivate);
        }
        else if (stateCache.CurrentState.IsPeerInitiated || stateCache.CurrentState.IsPeerPreRing || stateCache.CurrentState.IsPeerRing)
        {
            // Peer-side calls use the kaitoke green pair, dark when off and bright when on. They
            // blink only if the user preference enables remote active button flashing; otherwise
            // blink_rate keeps whatever GetButton set.
            ushort bright = Colors.color_kaitoke_green;
            ushort dark = Colors.color_kaitoke_green_dark;
            packet.bkg_rgb_off = dark;
            packet.bkg_rgb_on = bright;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            if (buttonBoardService.UserPreferenceCacheService.General.EnableRemoteActiveButtonFlashing)
            {
                packet.blink_rate = 2;
            }
            packet.line1_text = stateCache.Device.ToButtonBoxPacket(stateCache.IsPrivate);
        }
        else if (stateCache.CurrentState.IsIHold || stateCache.CurrentState.IsAllHold || stateCache.CurrentState.IsIConferenceHold || stateCache.CurrentState.IsITransferHold)
        {
            // Hold states show yellow, and a hold recall switches blink_rate to 8, the only branch
            // using that rate; a plain hold leaves blink_rate as GetButton set it.
            packet.bkg_rgb_off = Colors.color_yellow;
            packet.bkg_rgb_on = Colors.color_lightYellow;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            if (stateCache.IsHoldRecall)
            {
                packet.blink_rate = 8;
            }
            packet.line1_text = stateCache.Device.ToButtonBoxPacket(stateCache.IsPrivate);
        }
        else if (stateCache.CurrentState.IsAllBusy)
        {
            // All-busy shows steady green: both colours are equal and blink_rate is not set.
            packet.bkg_rgb_off = Colors.color_green;
            packet.bkg_rgb_on = Colors.color_green;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            packet.line1_text = stateCache.Device.ToButtonBoxPacket(stateCache.IsPrivate);
        }
        else if (stateCache.CurrentState.IsAllHeld || stateCache.CurrentState.IsUConferenceHold || stateCache.CurrentState.IsUTransferHold)
        {
            // Held-by-others and U-side conference or transfer holds show brown and always blink
            // at rate 2.
            packet.bkg_rgb_off = Colors.color_brown;
            packet.bkg_rgb_on = Colors.color_lightBrown;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            packet.blink_rate = 2;
            packet.line1_text = stateCache.Device.ToButtonBoxPacket(stateCache.IsPrivate);
        }
        else if (stateCache.CurrentState.IsURing)
        {
            ushort bright;
            ushort dark;
            // A priority ring swaps the red pair for the salmon pair; both pairs use the dark
            // shade as the off colour and blink at rate 2.
            if (stateCache.IsPriority)
            {
                bright = Colors.color_salmon;
                dark = Colors.color_salmon_dark;
            }
            else
            {
                bright = Colors.color_red;
                dark = Colors.color_darkRed;
            }
            packet.bkg_rgb_off = dark;
            packet.bkg_rgb_on = bright;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            packet.blink_rate = 2;
            packet.line1_text = stateCache.Device.ToButtonBoxPacket(stateCache.IsPrivate);
        }
        else if (stateCache.CurrentState.IsUBusy)
        {
            // U-busy reuses the peer-state look, including the same preference-gated flashing.
            ushort bright = Colors.color_kaitoke_green;
            ushort dark = Colors.color_kaitoke_green_dark;
            packet.bkg_rgb_off = dark;
            packet.bkg_rgb_on = bright;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            if (buttonBoardService.UserPreferenceCacheService.General.EnableRemoteActiveButtonFlashing)
            {
                packet.blink_rate = 2;
            }
            packet.line1_text = stateCache.Device.ToButtonBoxPacket(stateCache.IsPrivate);
        }

        // Send the packet.
        buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
    }
}
