using System;
using System.Linq;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Services;
using C9CallTypes.Pbx.Contracts;
using C9Logging.Contracts;

namespace C9ButtonBoard.Modes
{
	/// <summary>
	///Mode for active index mode button states
	/// </summary>
	public class ButtonBoardIndexMode : ButtonBoardModeBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:C9ButtonBoard.Modes.ButtonBoardIndexMode"/> class.
		/// </summary>
		/// <param name="logService">The log service.</param>
		/// <inheritdoc />
		public ButtonBoardIndexMode(ILogService logService) : base(logService)
		{
		}

		/// <summary>
		/// Gets the mode.
		/// </summary>
		/// <value>The mode.</value>
		public override ButtonBoardMode Mode => ButtonBoardMode.Index;

		/// <summary>
		/// Called when [aux down arrow toggled].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		public override void OnAuxDownArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				// Each index page holds 24 entries, so the page count is MaxButtonBoardPages
				// divided by 24 and rounded up. For example, 50 gives ceil(2.08) = 3 and 48 gives
				// 2.
				var maxPages =
 (int) Math.Ceiling(buttonBoardService.UserInfoCacheService.Value.MaxButtonBoardPages() / 24.0);
				// Paging down wraps from the last page back to 1. The wrap tests for equality, so
				// CurrentIndexPage must stay within 1..maxPages.
				buttonBoardService.Storage.CurrentIndexPage = buttonBoardService.Storage.CurrentIndexPage == maxPages
					? 1
					: buttonBoardService.Storage.CurrentIndexPage + 1;
				// Runs after the new page is stored, so the rebuilt buttons and backlight reflect
				// it.
				Refresh(buttonBoardService);
			}
		}

		/// <summary>
		/// Called when [aux handset toggled].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		public override void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				// Any aux key other than the arrows leaves the index for standard mode, without a
				// button type.
				GoToMode(buttonBoardService, ButtonBoardMode.Standard);
			}
		}

		/// <summary>
		/// Called when [aux hold toggled].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		public override void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				GoToMode(buttonBoardService, ButtonBoardMode.Standard);
			}
		}

		/// <summary>
		/// Called when [aux menu toggled].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		public override void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				GoToMode(buttonBoardService, ButtonBoardMode.Standard);
			}
		}

		/// <summary>
		/// Called when [aux mic toggled].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		public override void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				GoToMode(buttonBoardService, ButtonBoardMode.Standard);
			}
		}

		/// <summary>
		/// Called when [aux release toggled].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		public override void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				GoToMode(buttonBoardService, ButtonBoardMode.Standard);
			}
		}

		/// <summary>
		/// Called when [aux transfer toggled].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		public override void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				GoToMode(buttonBoardService, ButtonBoardMode.Standard);
			}
		}

		/// <summary>
		/// Called when [aux up arrow toggled].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		public override void OnAuxUpArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				// Same page count as paging down: MaxButtonBoardPages / 24, rounded up.
				var maxPages =
 (int)Math.Ceiling(buttonBoardService.UserInfoCacheService.Value.MaxButtonBoardPages() / 24.0);
				// Paging up wraps from page 1 to the last page. With 3 pages, the order is 1 -> 3
				// -> 2 -> 1.
				buttonBoardService.Storage.CurrentIndexPage = buttonBoardService.Storage.CurrentIndexPage == 1
					? maxPages
					: buttonBoardService.Storage.CurrentIndexPage - 1;
				Refresh(buttonBoardService);
			}
		}

		/// <summary>
		/// Called when [empty button pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		public override void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				// Pressing an empty slot on the index closes it.
				GoToMode(buttonBoardService, ButtonBoardMode.Standard);
			}
		}

		/// <summary>
		/// Called when [go to page pressed].
		/// </summary>
		/// <param name="buttonBoardButton">The button board button.</param>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				// Picking an entry jumps to that page and lands in standard mode.
				GoToPage(buttonBoardButton, buttonBoardService, ButtonBoardMode.Standard);
			}
		}

		/// <summary>
		/// Called when [unload].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		public override void OnUnload(IButtonBoardService buttonBoardService)
		{
			// Resets the page so the index always reopens at page 1.
			buttonBoardService.Storage.CurrentIndexPage = 1;
		}

		/// <summary>
		/// Presses the button.
		/// </summary>
		/// <param name="buttonBoxIndex">Index of the button box.</param>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		public override void PressButton(int buttonBoxIndex, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			// Translates the physical box position into a board index for the current page, so the
			// same key means a different entry on each page.
			var buttonIndex = TraderButton.FromBitArrayIndex(buttonBoxIndex, buttonBoardService.Storage.CurrentIndexPage);
			// Yields null when no current button has that board index, and null is passed on
			// unchanged.
			var button = buttonBoardService.Storage.CurrentButtons.FirstOrDefault(b => b.Mapping.BoardIndex == buttonIndex);
			// Dispatch goes through the base handler, which routes to the per-type callbacks
			// below.
			OnButtonPressed(button, buttonBoardService, isKeyDown);
		}

		/// <summary>
		/// Refreshes the mode.
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		public override void Refresh(IButtonBoardService buttonBoardService)
		{
			// The buttons must be rebuilt before the loop below, since refreshing iterates
			// CurrentButtons. The backlight takes the page number as a byte, so only its low 8
			// bits reach the device.
			SyncBoardButtons(buttonBoardService);
			buttonBoardService.Device.SwitchBacklight(true, (byte)buttonBoardService.Storage.CurrentIndexPage);
			foreach (var button in buttonBoardService.Storage.CurrentButtons)
			{
				// Each button draws itself for index mode, not for its usual mode.
				button.Refresh(buttonBoardService, Mode);
			}
		}

		/// <summary>
		/// Hot C2C Dnd pressed.
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="InvalidOperationException">You should not get this update when you are showing the index</exception>
		public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			// Index mode treats a C2C DND press as an error, whether the key goes down or up.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Use to C2C.
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		public override void OnC2CDnDChanged(IButtonBoardService buttonBoardService)
		{
			//nop
		}

		/// <summary>
		/// Synchronizes the board buttons.
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		protected override void SyncBoardButtons(IButtonBoardService buttonBoardService)
		{
			// The list is cleared and refilled from GenerateIndexButtons on every refresh, so no
			// button from the previous page survives.
			buttonBoardService.Storage.CurrentButtons.Clear();
			foreach (var button in buttonBoardService.MappingService.GenerateIndexButtons(buttonBoardService))
			{
				buttonBoardService.Storage.CurrentButtons.Add(button);
			}
		}

		#region These callbacks do not do anything for this mode


		/// <summary>
		/// On C2C item updated.
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		public override void OnC2CPrivacyUpdated(IButtonBoardService buttonBoardService)
		{
			//nop
		}

		/// <summary>
		/// Group item updated.
		/// </summary>
		/// <param name="c9ref">The C9ref.</param>
		/// <param name="buttonBoardService">The button board service.</param>
		public override void OnGroupItemUpdated(string c9ref, IButtonBoardService buttonBoardService)
		{
			//nop
		}


		/// <summary>
		/// Hotlines privacy updated.
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		public override void OnIntercomDndUpdated(IButtonBoardService buttonBoardService)
		{
			//nop
		}

		/// <summary>
		/// Pbxes the items updated.
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		public override void OnPbxItemsUpdated(IButtonBoardService buttonBoardService)
		{
			//nop
		}

		/// <summary>
		/// Pbxes the item updated.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="printItems">The print items.</param>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isDisconnected">if set to <c>true</c> [is disconnected].</param>
		/// <param name="requireFloatUpdate">if set to <c>true</c> [require float update].</param>
		public override void OnPbxItemUpdated(IPbxCallItem item, System.Collections.Generic.IEnumerable<PbxButtonBoxPrintItem> printItems, IButtonBoardService buttonBoardService, bool isDisconnected, bool requireFloatUpdate)
		{

		}

		/// <summary>
		/// Ringdowns the privacy updated.
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		public override void OnRingdownPrivacyUpdated(IButtonBoardService buttonBoardService)
		{
			//nop
		}

		/// <summary>
		/// Traders the item updated.
		/// </summary>
		/// <param name="c9ref">The C9ref.</param>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="requireFloatUpdate">if set to <c>true</c> [require float update].</param>
		public override void OnTraderItemUpdated(string c9ref, IButtonBoardService buttonBoardService, bool requireFloatUpdate)
		{
			//nop
		}

		/// <summary>
		/// Refreshes the replay.
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		public override void RefreshReplay(IButtonBoardService buttonBoardService)
		{
			//nop
		}

		/// <summary>
		/// Dial pad state is not shown on the index, so updates are ignored.
		/// </summary>
		public override void OnDialPadStateUpdated(IButtonBoardService buttonBoardService)
		{
			//nop
		}

		#endregion

		#region These callbacks cause an error

		/// <summary>
		/// Called when [adjust volume pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			// Everything in this region throws on both key-down and key-up. Index mode treats
			// these buttons as an error because index buttons take their place. Routing one here
			// surfaces as an exception to the caller.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [button board index button pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnButtonBoardIndexButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			// Pressing the index button again while in index mode is treated as an error, not a
			// toggle.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [button board shout down silence adjust volume toggle button pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}


		/// <summary>
		/// Called when [c2 c mute pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [focus mode pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnFocusModePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [c2 c privacy pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [conference pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [dial pad launch pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [hotlines pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		[Obsolete("Dynamic intercom flyout no longer exists")]
		public override void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			// Obsolete but still overridden, so it keeps throwing like the other keys in this
			// region.
			throw new InvalidOperationException();

		}

		/// <summary>
		/// On hotline list button pressed.
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		[Obsolete("Dynamic intercom flyout no longer exists")]
		public override void OnIntercomDirectoryButtonChanged(IButtonBoardService buttonBoardService)
		{
			//nop
		}

		/// <summary>
		/// Called when [group button pressed].
		/// </summary>
		/// <param name="buttonBoardButton">The button board button.</param>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="InvalidOperationException"></exception>
		public override void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [intercom dnd pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [PBX button pressed].
		/// </summary>
		/// <param name="buttonBoardButton">The button board button.</param>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <param name="isSpeedDial">if set to <c>true</c> [is speed dial].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
		{
			// PBX lines are never dialled from index mode, so there is no muted or normal dial
			// path here.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [PBX flot button pressed].
		/// </summary>
		/// <param name="pbxCache">The PBX cache.</param>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnPbxFloatButtonPressed(IPbxFloatCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [playback pressed].
		/// </summary>
		/// <param name="buttonBoardButton">The button board button.</param>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [ring down privacy pressed].
		/// </summary>
		/// <param name="buttonBoardButton">The button board button.</param>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [silence all audio broadcast].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnSilenceAllAudioBroadcast(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [silence shout pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [silence all pressed].
		/// </summary>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnSilenceAllPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [button pressed].
		/// </summary>
		/// <param name="buttonBoardButton">The button board button.</param>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Called when [trader float button pressed].
		/// </summary>
		/// <param name="traderCache">The trader cache.</param>
		/// <param name="buttonBoardService">The button board service.</param>
		/// <param name="isKeyDown">if set to <c>true</c> [is key down].</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public override void OnTraderFloatButtonPressed(ITraderFloatCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			throw new InvalidOperationException();
		}

		#endregion
	}

}
