/*
 * Handles board key events while C2C mute mode is active. Each overridden press handler leaves the
 * mode through ReturnToStandardMode, which calls GoToMode with ButtonBoardMode.Standard and
 * ButtonType.C2CMute. The two PBX handlers first ask buttonBoardService.PbxCalculator for the call
 * parameters at a board index. When those parameters identify something, they set Mute and pass
 * them to InvokePbxButtonPressed, then leave the mode. Most handlers act only on key-down, but the
 * PBX float handler leaves the mode on key-up too.
 */
using System;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9Logging.Contracts;

namespace C9ButtonBoard.Modes
{
	/// <summary>
	/// Derives from the standard mode, so any handler not overridden here keeps the base class
	/// behaviour in this mode.
	/// </summary>
	public class ButtonBoardC2CMuteMode : ButtonBoardStandardMode
	{
		//
		// Summary:
		//     Initializes a new instance of the C9ButtonBoard.Modes.ButtonBoardC2CMuteMode
		//     class
		public ButtonBoardC2CMuteMode(ILogService logService)
			: base(logService)
		{
		}

		/// <summary>
		/// Reports MuteC2C while this mode is active.
		/// </summary>
		public override ButtonBoardMode Mode => ButtonBoardMode.MuteC2C;

		public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			// Only the key-down edge leaves the mode; the key-up for the same press does nothing
			// here.
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		/// <summary>
		/// The Obsolete attribute is repeated on the override, but pressing the key still leaves
		/// the mode.
		/// </summary>
		[Obsolete("Dynamic intercom flyout no longer exists")]
		public override void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		/// <summary>
		/// The board button's Mapping.BoardIndex selects which call parameters the calculator
		/// returns.
		/// </summary>
		public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
		{
			// A key-up returns here before ReturnToStandardMode, so a release leaves the mode
			// unchanged. OnPbxFloatButtonPressed handles release differently.
			if (!isKeyDown)
			{
				return;
			}

			var parameter = buttonBoardService.PbxCalculator.HandleButtonPress(buttonBoardButton.Mapping.BoardIndex);
			// The parameter counts as usable if any one of four things is set: a call model, a
			// non-empty extension, a non-empty contact ID, or a non-zero index. For example, a
			// null CallModel, an empty Extension and ContactId, and an Index of 0 skip the invoke,
			// but the mode is still left below.
			if (parameter.CallModel != null || !string.IsNullOrEmpty(parameter.Extension) || !string.IsNullOrEmpty(parameter.ContactId) || parameter.Index != 0)
			{
				// Mute is set before InvokePbxButtonPressed is called, so the parameter carries
				// the flag when it is dispatched.
				parameter.Mute = true;
				buttonBoardService.InvokePbxButtonPressed(parameter);
			}

			// Runs whether or not a PBX press was dispatched, so pressing an unused PBX button
			// also ends the mode.
			ReturnToStandardMode(buttonBoardService);
		}

		public override void OnPbxFloatButtonPressed(IPbxFloatCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				// Uses the same usable-parameter check as OnPbxButtonPressed. Here the board index
				// comes from the float cache's CurrentState rather than from a button mapping.
				var parameter = buttonBoardService.PbxCalculator.HandleButtonPress(pbxCache.CurrentState.BoardIndex);
				if (parameter.CallModel != null || !string.IsNullOrEmpty(parameter.Extension) || !string.IsNullOrEmpty(parameter.ContactId) || parameter.Index != 0)
				{
					parameter.Mute = true;
					buttonBoardService.InvokePbxButtonPressed(parameter);
				}
			}

			// This call sits outside the key-down block, so a key-up also returns to standard mode
			// here, unlike every other handler in this class.
			ReturnToStandardMode(buttonBoardService);
		}

		public override void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnTraderFloatButtonPressed(ITraderFloatCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		/// <summary>
		/// Empty override, so leaving this mode resets no stored state.
		/// </summary>
		public override void OnUnload(IButtonBoardService buttonBoardService)
		{
		}

		/// <summary>
		/// Every exit path in this class goes through this override. That makes it the one place
		/// that decides the target mode and the button type reported with the switch.
		/// </summary>
		protected override void ReturnToStandardMode(IButtonBoardService buttonBoardService)
		{
			// GoToMode receives Standard as the target and C2CMute as the button type.
			GoToMode(buttonBoardService, ButtonBoardMode.Standard, ButtonType.C2CMute);
		}
	}

}
