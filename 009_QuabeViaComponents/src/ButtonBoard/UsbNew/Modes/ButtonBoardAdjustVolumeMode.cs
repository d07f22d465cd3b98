/*
 * A button-board mode for adjusting the volume of one trader button whose state view model is a
 * ShoutDownViewModel. The chosen button's reference is kept in
 * buttonBoardService.Storage.AdjustVolumeButtonC9Ref, so it is shared with whatever else reads
 * that storage. While no button is chosen, the arrow keys keep their base-mode behaviour and
 * go-to-page changes page. Once a button is chosen, holding an aux arrow starts a background loop
 * on the service's TaskFactory that steps the volume, and releasing the arrow cancels it through
 * _cancellationTokenSource. Almost every other key press leaves the mode, and OnUnload stops the
 * loop and clears the choice.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Contracts;
using QuabeVia.Components.DialBoard.Button;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Modes
{
    public class ButtonBoardAdjustVolumeMode : ButtonBoardStandardMode
    {
        /// <summary>
        /// Created up front so that StopAdjustVolume has a source to check before any adjustment
        /// has started. Each StartAdjustVolume replaces it, and the running loop keeps its own
        /// reference to the source it was started with.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        
        public ButtonBoardAdjustVolumeMode(ILogService logService) : base(logService)
        {
        }

        public override ButtonBoardMode Mode => ButtonBoardMode.AdjustVolume;

        /// <summary>
        /// Like most handlers below, this acts only on key-down and then leaves the mode through
        /// ReturnToStandardMode; the key-up is ignored.
        /// </summary>
        public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// With no button chosen, the press is handled exactly as the base mode would handle it.
        /// Otherwise key-down starts stepping the volume down and key-up stops it.
        /// </summary>
        public override void OnAuxDownArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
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

        /// <summary>
        /// Mirror of the down-arrow handler: when a button is chosen, key-down starts stepping the
        /// volume up and key-up stops it.
        /// </summary>
        public override void OnAuxUpArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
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
        
        public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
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

        /// <summary>
        /// Before a button is chosen, this changes page and passes AdjustVolume as the mode, so the
        /// choice can be made on another page. After a choice it leaves the mode like the other
        /// keys.
        /// </summary>
        public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (!isKeyDown)
            {
                return;
            }
            
            if (buttonBoardService.Storage.AdjustVolumeButtonC9Ref == null)
            {
                GoToPage(buttonBoardButton, buttonBoardService, ButtonBoardMode.AdjustVolume);
            }
            else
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

        public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnPbxFloatButtonPressed(PbxCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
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

        /// <summary>
        /// The first press on a shout-down trader button chooses it, and later presses or presses
        /// on other button types leave the mode. Every trader button on the current page with the
        /// same mapping id is refreshed, because one mapping may appear more than once, so each
        /// copy redraws for this mode.
        /// </summary>
        public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (!isKeyDown)
            {
                return;
            }
            
            var state = buttonBoardService.StateService.GetButtonStateCache(buttonBoardButton.Mapping.Id);

            if (state.ButtonViewModel is ShoutDownViewModel && buttonBoardService.Storage.AdjustVolumeButtonC9Ref == null)
            {
                buttonBoardService.Storage.AdjustVolumeButtonC9Ref = buttonBoardButton.Mapping.Id;
                foreach (var button in buttonBoardService.Storage.CurrentButtons.Where(x => x.Mapping.Id == buttonBoardService.Storage.AdjustVolumeButtonC9Ref && x.ButtonType == ButtonType.Trader))
                {
                    button.Refresh(buttonBoardService, Mode);
                }
            }
            else
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// Float-button variant: the choice comes from traderCache.C9Ref, and all TraderFloatC
        /// buttons are refreshed rather than only those with a matching id.
        /// </summary>
        public override void OnTraderFloatButtonPressed(TraderCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (!isKeyDown)
            {
                return;
            }
            
            var state = buttonBoardService.StateService.GetButtonStateCache(traderCache.C9Ref);

            if (state.ButtonViewModel is ShoutDownViewModel && buttonBoardService.Storage.AdjustVolumeButtonC9Ref == null)
            {
                buttonBoardService.Storage.AdjustVolumeButtonC9Ref = traderCache.C9Ref;
                foreach (var button in buttonBoardService.Storage.CurrentButtons.Where(x => x.ButtonType == ButtonType.TraderFloatC))
                {
                    button.Refresh(buttonBoardService, Mode);
                }
            }
            else
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// Clearing the reference means the next time this mode is entered it starts with no button
        /// chosen, and the arrows fall back to base behaviour.
        /// </summary>
        public override void OnUnload(IButtonBoardService buttonBoardService)
        {
            StopAdjustVolume();
            buttonBoardService.Storage.AdjustVolumeButtonC9Ref = null;
        }

        /// <summary>
        /// Does nothing unless the chosen reference resolves to a ShoutDownViewModel. The first
        /// step of 3 is applied at once, and further steps follow on a background loop until
        /// cancelled or a limit is hit.
        /// </summary>
        private void StartAdjustVolume(bool increaseVolume, IButtonBoardService buttonBoardService)
        {
            var selectedButton = buttonBoardService.StateService.GetButtonStateCache(buttonBoardService.Storage.AdjustVolumeButtonC9Ref).ButtonViewModel;

            if (selectedButton is ShoutDownViewModel shoutDownViewModel)
            {
                // Cancels any loop still running, so two loops never step the same volume.
                StopAdjustVolume();
                _cancellationTokenSource = new CancellationTokenSource();
                // Captured locally so this loop keeps watching its own source even after a later
                // start puts a new one in the field.
                var localToken = _cancellationTokenSource;
                var timeBetweenChange = 300;
                var delta = increaseVolume ? 3 : -3;
                var volume = shoutDownViewModel.GetVolume() + delta;
                shoutDownViewModel.SetVolume(volume);
                
                buttonBoardService.TaskFactory.StartNew(async () =>
                {
                    do
                    {
                        // Checked before each wait, so a cancel that lands between steps ends the
                        // loop without another change.
                        if (localToken.Token.IsCancellationRequested)
                        {
                            return;
                        }

                        try
                        {
                            // A cancel during the wait ends the loop here, before the next step is
                            // applied.
                            await buttonBoardService.TaskFactory.Delay(TimeSpan.FromMilliseconds(timeBetweenChange), localToken.Token);
                        }
                        catch (TaskCanceledException)
                        {
                            break;
                        }

                        // Re-reads the current volume each time, so each step builds on any change
                        // made elsewhere in the meantime.
                        volume = shoutDownViewModel.GetVolume() + delta;
                        shoutDownViewModel.SetVolume(volume);
                        // The wait shrinks to speed up the repeat: 300, 250, 200, 150, then 100,
                        // 75, 50, 25, and finally 0 ms for every later step. The loop ends only
                        // when the volume reads exactly 30 while increasing or exactly 0 while
                        // decreasing.
                        timeBetweenChange = Math.Max(0, timeBetweenChange - (timeBetweenChange >= 150 ? 50 : 25));
                    }
                    while (!(shoutDownViewModel.GetVolume() == 30 && increaseVolume) && !(shoutDownViewModel.GetVolume() == 0 && !increaseVolume));
                });
            }
        }
        
        /// <summary>
        /// Cancels and disposes only a source that has not been cancelled yet, so calling this
        /// again, as a key-up after OnUnload would, does nothing.
        /// </summary>
        private void StopAdjustVolume()
        {
            if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
            {
                // Cancelling wakes the loop's pending Delay so the loop stops promptly.
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
            }
        }
    }
}
