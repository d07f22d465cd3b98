/*
 * Draws and handles a float key whose contents come from the float cache found by the mapping's
 * board index. Refresh paints a black key with a grey border when no cache exists. It sends
 * nothing when the cache's PrintIndex is -1, and otherwise reuses the print packet builder of the
 * matching PBX or trader button type. Presses are routed to the mode by cache type, and fall back
 * to the empty-button handler.
 */
using C9ButtonBoard.Contracts;
using C9StateMachine;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
	public class ButtonBoardFloatButton : ButtonBoardButtonBase
	{
		public override ButtonType ButtonType => ButtonType.Float;

		public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
		{
			// Logged on each call, whether isKeyDown is true or false.
			Mapping.LogService.Kpi("Float used");

			FloatCacheBase floatCache = buttonBoardService.FloatService.GetFloatCacheByBoardIndex(Mapping.BoardIndex);

			// A null cache matches neither pattern, so it falls to the empty-button handler.
			if (floatCache is TraderCache traderCache)
				mode.OnTraderFloatButtonPressed(traderCache, buttonBoardService, isKeyDown);
			else if (floatCache is PbxCache pbxCache)
				mode.OnPbxFloatButtonPressed(pbxCache, buttonBoardService, isKeyDown);
			else
				mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
		}

		public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
		{
			var floatCache = buttonBoardService.FloatService.GetFloatCacheByBoardIndex(Mapping.BoardIndex);

			if (floatCache == null)
			{
				var str = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);
				str.bkg_rgb_off = Colors.color_black;
				str.bkg_rgb_on = Colors.color_black;
				str.border_rgb_off = Colors.color_grayscale10;
				str.border_rgb_on = Colors.color_grayscale10;
				str.blink_rate = 10;
				str.text_rgb_off = Colors.color_white;
				str.text_rgb_on = Colors.color_white;

				buttonBoardService.Device.SendToDevice(Mapping.PageIndex, str);
				return;
			}

			// With a PrintIndex of -1 nothing is sent, so the key stays as it was last drawn.
			if (floatCache.PrintIndex == -1)
				return;

			if (floatCache is PbxCache pbxCache)
			{
				// The PBX base class's static builder is called with the cache's current state and
				// false as its second argument.
				var packet = ButtonBoardPbxButtonBase.GeneratePrintPacket(buttonBoardService, false, pbxCache.CurrentState, Mapping.ButtonBoxIndex, Mapping.LogService);
				buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
			}
			else if (floatCache is TraderCache traderCache)
			{
				// The trader's current state type picks the builder, and a state not listed here
				// sends nothing. State is cast with as, so a builder receives null if the cache's
				// generic type does not match the current state.
				if (traderCache.State.GetCurrentState() is ShoutDownState)
				{
					var packet = ButtonBoardShoutDownButton.GeneratePrintPacket(
						mode,
						traderCache.State as TraderButtonStateCache<ShoutDownState>,
						buttonBoardService,
						Mapping.ButtonBoxIndex,
						Mapping.LogService);

					buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
				}
				else if (traderCache.State.GetCurrentState() is RingDownState)
				{
					var packet = ButtonBoardRingDownButton.GeneratePrintPacket(traderCache.State as TraderButtonStateCache<RingDownState>, Mapping.ButtonBoxIndex, Mapping.LogService, buttonBoardService);

					buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
				}
				else if (traderCache.State.GetCurrentState() is IntercomState)
				{
					var packet = ButtonBoardIntercomButton.GeneratePrintPacket(
						traderCache.State as TraderButtonStateCache<IntercomState>,
						Mapping.ButtonBoxIndex,
						Mapping.LogService);

					buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
				}
				else if (traderCache.State.GetCurrentState() is HootState)
				{
					var packet = ButtonBoardHootButton.GeneratePrintPacket(
						traderCache.State as TraderButtonStateCache<HootState>,
						Mapping.ButtonBoxIndex,
						Mapping.LogService);

					buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
				}
				else if (traderCache.State.GetCurrentState() is CdtState)
				{
					// A CdtState cache that is of neither listed type sends nothing.
					if (traderCache.State is CloudDialToneTraderButtonStateCache state)
					{
						var packet = ButtonBoardCdtExtensionButton.GeneratePrintPacket(state, buttonBoardService, Mapping.ButtonBoxIndex, Mapping.LogService);
						buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
					}
					else if (traderCache.State is CloudDialToneBoxOnButtonStateCache boxOnState)
					{
						var packet = ButtonBoardCdtBoxOnButton.GeneratePrintPacket(boxOnState, buttonBoardService, Mapping.ButtonBoxIndex, Mapping.LogService);
						buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
					}
				}
			}
		}
	}
}
