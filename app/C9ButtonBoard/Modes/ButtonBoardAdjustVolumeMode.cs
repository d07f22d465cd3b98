/*
 * Handles button-board input while the board is in volume-adjust mode. A key-down on a trader or
 * float button whose view model is a shout-down selects it. After that, holding the up or down
 * arrow keeps stepping that shout-down's volume. The selected reference lives in
 * buttonBoardService.Storage.AdjustVolumeButtonC9Ref, so other readers of that storage share it,
 * and OnUnload clears it. Until a button is selected, the arrows and page buttons keep their
 * standard-mode behaviour, and every other handled key-down leaves the mode through
 * ReturnToStandardMode. Each held arrow runs one background loop tied to the current cancellation
 * source, and releasing the key cancels it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.ShoutDown;
using C9Logging.Contracts;
using DrameNix.Common.DialPadState;

namespace C9ButtonBoard.Modes
{
	public class ButtonBoardAdjustVolumeMode : ButtonBoardStandardMode
	{
		/// <summary>
		/// Starts as a live source so the first StopAdjustVolume has something to check. Each
		/// StartAdjustVolume replaces it, and StopAdjustVolume cancels and disposes it but never
		/// sets it to null.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

		public ButtonBoardAdjustVolumeMode(ILogService logService)
			: base(logService)
		{
		}

		public override ButtonBoardMode Mode => ButtonBoardMode.AdjustVolume;

		/// <summary>
		/// Key-down leaves the mode and key-up is ignored, as in every other exit handler here, so
		/// one press leaves only once.
		/// </summary>
		public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnAuxDownArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			// With no shout-down selected, the arrow keeps its standard-mode meaning. Once one is
			// selected, key-down starts stepping the volume down by 3 and key-up stops the loop.
			if (buttonBoardService.Storage.AdjustVolumeButtonC9Ref == null)
			{
				base.OnAuxDownArrowToggled(buttonBoardService, isKeyDown);
				return;
			}

			if (isKeyDown)
			{
				StartAdjustVolume(false, buttonBoardService);
			}
			else
			{
				StopAdjustVolume();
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

		public override void OnAuxUpArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			// Mirrors the down arrow: the step is +3 and the loop stops at volume 30 instead of 0.
			if (buttonBoardService.Storage.AdjustVolumeButtonC9Ref == null)
			{
				base.OnAuxUpArrowToggled(buttonBoardService, isKeyDown);
				return;
			}
			if (isKeyDown)
			{
				StartAdjustVolume(true, buttonBoardService);
			}
			else
			{
				StopAdjustVolume();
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
				// Paging is allowed only before a selection, and the new page stays in
				// AdjustVolume mode so a shout-down on another page can still be picked. After a
				// selection, paging leaves the mode instead.
				if (buttonBoardService.Storage.AdjustVolumeButtonC9Ref == null)
				{
					GoToPage(buttonBoardButton, buttonBoardService, ButtonBoardMode.AdjustVolume);
				}
				else
				{
					ReturnToStandardMode(buttonBoardService);
				}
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

		public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnPbxFloatButtonPressed(IPbxFloatCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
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
			if (!isKeyDown)
			{
				return;
			}

			// Selection happens only for the first shout-down pressed. A press on a button that is
			// not a shout-down, or any press once a button is selected, leaves the mode.
			if (buttonBoardService.StateService.GetButtonStateCache(buttonBoardButton.Mapping.Id).ButtonViewModel is ShoutDownViewModel buttonViewModel &&
				buttonBoardService.Storage.AdjustVolumeButtonC9Ref == null)
			{
				buttonBoardService.Storage.AdjustVolumeButtonC9Ref = buttonBoardButton.Mapping.Id;
				// Recomputes every current ShoutDown button with the newly stored reference for
				// this mode. The reference was just assigned, so the filter matches the pressed
				// button's Id.
				foreach (var button in buttonBoardService.Storage.CurrentButtons.Where(x => x.Mapping.Id == buttonBoardService.Storage.AdjustVolumeButtonC9Ref && x.ButtonType == ButtonType.ShoutDown))
				{
					button.Refresh(buttonBoardService, Mode);
				}
			}
			else
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnTraderFloatButtonPressed(ITraderFloatCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (!isKeyDown)
			{
				return;
			}
			if (buttonBoardService.StateService.GetButtonStateCache(traderCache.C9Ref).ButtonViewModel is ShoutDownViewModel buttonViewModel &&
				buttonBoardService.Storage.AdjustVolumeButtonC9Ref == null)
			{
				buttonBoardService.Storage.AdjustVolumeButtonC9Ref = traderCache.C9Ref;
				// Unlike the trader path, every Float button is refreshed, not only those with the
				// selected reference.
				foreach (var button in buttonBoardService.Storage.CurrentButtons.Where(x => x.ButtonType == ButtonType.Float))
				{
					button.Refresh(buttonBoardService, Mode);
				}
			}
			else
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		public override void OnUnload(IButtonBoardService buttonBoardService)
		{
			// Cancels any running step loop before clearing the selection, so a held arrow stops
			// changing the volume once the mode unloads.
			StopAdjustVolume();
			buttonBoardService.Storage.AdjustVolumeButtonC9Ref = null;
		}
		
		public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
		{
			if (isKeyDown)
			{
				ReturnToStandardMode(buttonBoardService);
			}
		}

		private void StartAdjustVolume(bool increaseVolume, IButtonBoardService buttonBoardService)
		{
			// Looks the view model up again on every press instead of keeping it. If the stored
			// reference no longer maps to a shout-down, the press does nothing.
			IDialPadItem buttonViewModel = buttonBoardService.StateService.GetButtonStateCache(buttonBoardService.Storage.AdjustVolumeButtonC9Ref).ButtonViewModel;
			if (buttonViewModel is ShoutDownViewModel selectedButton)
			{
				// The previous loop is cancelled first, then a fresh source is created and
				// captured in localToken. This loop keeps watching its own source even after a
				// later press replaces the field.
				StopAdjustVolume();
				_cancellationTokenSource = new CancellationTokenSource();
				var localToken = _cancellationTokenSource;
				var timeBetweenChange = 300;
				// One step is applied at once on key-down, so a quick tap changes the volume by
				// exactly 3 when the key is released before the first delay ends.
				var delta = increaseVolume ? 3 : -3;

				var volume = selectedButton.GetVolume() + delta;
				selectedButton.SetVolume(volume);

				// The returned task is not awaited, so the loop runs in the background until
				// StopAdjustVolume cancels it or the limit is reached.
				buttonBoardService.TaskFactory.StartNew(async () => {
					do
					{
						// Checked before each wait, so a cancel that arrives between steps ends
						// the loop without another change.
						if (localToken.Token.IsCancellationRequested)
						{
							return;
						}
						try // Just gracefully ignore the task exception by catching TaskCanceledException
						{
							await buttonBoardService.TaskFactory.Delay(TimeSpan.FromMilliseconds(timeBetweenChange), localToken.Token);
						}
						catch (TaskCanceledException)
						{
							break;
						}

						// After each step the loop ends only if GetVolume reads exactly 30 while
						// raising or exactly 0 while lowering.
						volume = selectedButton.GetVolume() + delta;
						selectedButton.SetVolume(volume);
						// The delay shrinks by 50 ms while at or above 150 and by 25 ms below
						// that: 300, 250, 200, 150, 100, 75, 50, 25, 0. After that Math.Max keeps
						// it at 0 and the steps follow back-to-back.
						timeBetweenChange = Math.Max(0, timeBetweenChange - ((timeBetweenChange >= 150) ? 50 : 25));
					}
					while (!((selectedButton.GetVolume() == 30 && increaseVolume) || (selectedButton.GetVolume() == 0 && !increaseVolume)));
				});
			}
		}

		private void StopAdjustVolume()
		{
			// Once a source is cancelled it is skipped, so repeated calls never cancel or dispose
			// the same source twice.
			if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
			{
				_cancellationTokenSource.Cancel();
				_cancellationTokenSource.Dispose();
			}
		}
	}
}
