/*
 * Draws and handles a board button whose content comes from the float cache kept for this
 * mapping's board index. On a press, the press is logged as a Kpi event and handed to the mode
 * method that matches the cache's runtime type, so trader caches, Pbx caches and missing caches
 * each get their own handling. On Refresh, a missing cache gives a blank black button. Otherwise,
 * when the cache has a print index, the packet comes from the static GeneratePrintPacket of the
 * button class for that cache kind or trader state, and is sent to this mapping's page. Both
 * methods look the cache up afresh on each call rather than holding on to it.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Elements.Buttons.CallType;
using C9ButtonBoard.Elements.Buttons.Cache;
using C9Logging.Contracts;
using C9StateMachine;
using System;
using ButtonBoardShoutDownButton = QuabeVia.Components.ButtonBoard.UsbNew.Buttons.ButtonBoardShoutDownButton;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    public class ButtonBoardFloatButton : ButtonBoardButtonBase
    {
        public override ButtonType ButtonType => ButtonType.Float;

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // Logged on every call, for key down and key up alike, before the cache is looked up.
            Mapping.LogService.Kpi("Float used", Array.Empty<Loggers>());

            var floatCache = buttonBoardService.FloatService.GetFloatCacheByBoardIndex(Mapping.BoardIndex);

            // The type patterns fail on null, so a missing cache, or a cache of any other type,
            // falls through to OnEmptyButtonPressed.
            if (floatCache is TraderCache traderFloatCache)
                mode.OnTraderFloatButtonPressed(traderFloatCache, buttonBoardService, isKeyDown);
            else if (floatCache is PbxCache pbxFloatCache)
                mode.OnPbxFloatButtonPressed(pbxFloatCache, buttonBoardService, isKeyDown);
            else
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
        }

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var floatCache = buttonBoardService.FloatService.GetFloatCacheByBoardIndex(Mapping.BoardIndex);

            // No cache for this board index: draw a black button with a grayscale10 border and
            // white text, then stop.
            if (floatCache is null)
            {
                var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);
                packet.bkg_rgb_off = Colors.color_black;
                packet.bkg_rgb_on = Colors.color_black;
                packet.border_rgb_off = Colors.color_grayscale10;
                packet.border_rgb_on = Colors.color_grayscale10;
                packet.blink_rate = 10;
                packet.text_rgb_off = Colors.color_white;
                packet.text_rgb_on = Colors.color_white;

                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);

                return;
            }

            // A print index of -1 sends nothing, so the device keeps whatever it last showed; the
            // same holds for a trader state not matched below.
            if (floatCache.PrintIndex != -1)
            {
                if (floatCache is PbxCache pbxCache)
                {
                    // Pbx caches reuse the Pbx button base's packet builder, fed with the cache's
                    // current state.
                    var packet = ButtonBoardPbxButtonBase.GeneratePrintPacket(buttonBoardService, false, pbxCache.CurrentState, Mapping.ButtonBoxIndex, Mapping.LogService);
                    buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
                }
                else if (floatCache is TraderCache traderCache)
                {
                    // Each branch tests the trader state machine's current state and hands the
                    // matching typed state cache to the static builder of the button class for
                    // that kind, so the float slot is drawn by that class's builder.
                    if (traderCache.State.GetCurrentState() is ShoutDownState)
                    {
                        var packet = ButtonBoardShoutDownButton.GeneratePrintPacket(mode, traderCache.State as TraderButtonStateCache<ShoutDownState>, buttonBoardService, Mapping.ButtonBoxIndex, Mapping.LogService);
                        buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
                    }
                    else if (traderCache.State.GetCurrentState() is RingDownState)
                    {
                        var packet = ButtonBoardRingDownButton.GeneratePrintPacket(traderCache.State as TraderButtonStateCache<RingDownState>, Mapping.ButtonBoxIndex, Mapping.LogService, buttonBoardService);
                        buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
                    }
                    else if (traderCache.State.GetCurrentState() is IntercomState)
                    {
                        var packet = ButtonBoardIntercomButton.GeneratePrintPacket(traderCache.State as TraderButtonStateCache<IntercomState>, Mapping.ButtonBoxIndex, Mapping.LogService);
                        buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
                    }
                    else if (traderCache.State.GetCurrentState() is HootState)
                    {
                        var packet = ButtonBoardHootButton.GeneratePrintPacket(traderCache.State as TraderButtonStateCache<HootState>, Mapping.ButtonBoxIndex, Mapping.LogService);
                        buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
                    }
                    else if (traderCache.State.GetCurrentState() is CdtState)
                    {
                        // A Cdt state is drawn by one of two builders, chosen by the concrete
                        // state cache class; any other class sends nothing.
                        if (traderCache.State is CloudDialToneTraderButtonStateCache cdtButtonStateCache)
                        {
                            var packet = ButtonBoardCdtExtensionButton.GeneratePrintPacket(cdtButtonStateCache, buttonBoardService, Mapping.ButtonBoxIndex, Mapping.LogService);
                            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
                        }
                        else if (traderCache.State is CloudDialToneBoxOnButtonStateCache cdtBoxOnButtonStateCache)
                        {
                            var packet = ButtonBoardCdtBoxOnButton.GeneratePrintPacket(cdtBoxOnButtonStateCache, buttonBoardService, Mapping.ButtonBoxIndex, Mapping.LogService);
                            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
                        }
                    }
                }
            }
        }
    }
}
