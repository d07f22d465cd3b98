/*
 * Shows a paged index view of the board's pages and lets the arrow keys cycle through index pages.
 * Up and down wrap between page 1 and a last page derived from the user's maximum board page
 * count. After each change, Refresh regenerates the displayed buttons from the mapping service,
 * sets the backlight for the current index page and redraws each button in Index mode. A physical
 * key press is translated into a board index using the current index page, then handed to the base
 * press dispatch. Most other action buttons throw InvalidOperationException, and item-update
 * notifications are ignored. The shared Storage.CurrentIndexPage is reset to 1 on unload.
 */
using C9ButtonBoard.Contracts;
using DalbeDex.Common.Models;
using DrameNix.Contracts;
using System;
using System.Linq;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Modes
{
    /// <summary>
    /// Derives from the mode base directly, so it inherits none of the standard mode's button
    /// handling and must override each press it handles.
    /// </summary>
    public class ButtonBoardIndexMode : ButtonBoardModeBase
    {
        public ButtonBoardIndexMode(ILogService logService) : base(logService)
        {
        }

        /// <summary>
        /// This value is also passed to every button's Refresh, telling buttons to draw themselves
        /// for the index view.
        /// </summary>
        public override ButtonBoardMode Mode => ButtonBoardMode.Index;

        /// <summary>
        /// Moves to the next index page and wraps from the last page back to page 1. Key-up is
        /// ignored.
        /// </summary>
        public override void OnAuxDownArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (!isKeyDown)
            {
                return;
            }

            // Divides the user's maximum page count by 24 and rounds up. For example, 50 pages
            // gives Ceiling(2.083) = 3, and 48 pages gives exactly 2.
            var maxPage = (int)Math.Ceiling(buttonBoardService.UserInfoCacheService.Value.MaxButtonBoardPages() / 24.0);

            // Wraps only when the page equals maxPage exactly. With maxPage 3, pressing down from
            // 3 gives 1, and from 2 gives 3.
            if (buttonBoardService.Storage.CurrentIndexPage == maxPage)
            {
                buttonBoardService.Storage.CurrentIndexPage = 1;
            }
            else
            {
                buttonBoardService.Storage.CurrentIndexPage += 1;
            }

            // Redraws straight away so the board shows the buttons for the new index page.
            Refresh(buttonBoardService);
        }

        /// <summary>
        /// The aux keys, the empty button and the page-selection button all leave index mode for
        /// standard mode on key-down.
        /// </summary>
        public override void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
            }
        }

        public override void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
            }
        }

        public override void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
            }
        }

        public override void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
            }
        }

        public override void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
            }
        }

        public override void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
            }
        }

        /// <summary>
        /// Mirror of the down arrow: moves to the previous index page, and from page 1 wraps to the
        /// last page computed the same way.
        /// </summary>
        public override void OnAuxUpArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                var maxPage = (int)Math.Ceiling(buttonBoardService.UserInfoCacheService.Value.MaxButtonBoardPages() / 24.0);

                // With maxPage 3, pressing up from 1 gives 3, and from 2 gives 1.
                if (buttonBoardService.Storage.CurrentIndexPage == 1)
                {
                    buttonBoardService.Storage.CurrentIndexPage = maxPage;
                }
                else
                {
                    buttonBoardService.Storage.CurrentIndexPage -= 1;
                }

                Refresh(buttonBoardService);
            }
        }

        public override void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
            }
        }

        /// <summary>
        /// Jumps to the page this button represents and switches to standard mode in the same step.
        /// </summary>
        public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToPage(buttonBoardButton, buttonBoardService, ButtonBoardMode.Standard);
            }
        }

        public override void OnUnload(IButtonBoardService buttonBoardService)
        {
            // Resetting here means the next entry into index mode starts on the first index page
            // rather than where the user left off.
            buttonBoardService.Storage.CurrentIndexPage = 1;
        }

        /// <summary>
        /// Overrides press dispatch because physical positions on an index page map to different
        /// board indexes depending on the current index page.
        /// </summary>
        public override void PressButton(int buttonBoxIndex, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // The same physical position yields a different board index on each index page, so
            // this lookup must use CurrentIndexPage.
            var buttonIndex = Usb.TraderButton.FromBitArrayIndex(buttonBoxIndex, buttonBoardService.Storage.CurrentIndexPage);

            // If no current button has that board index, the result is null, and it is passed on
            // as is.
            var button = buttonBoardService.Storage.CurrentButtons.FirstOrDefault(b => b.Mapping.BoardIndex == buttonIndex);

            this.OnButtonPressed(button, buttonBoardService, isKeyDown);
        }

        /// <summary>
        /// Rebuilds and redraws the whole index view. Arrow handlers call this after each page
        /// change.
        /// </summary>
        public override void Refresh(IButtonBoardService buttonBoardService)
        {
            // Syncing first replaces CurrentButtons, so the loop below redraws the freshly
            // generated index buttons and not those of the previous mode or page.
            SyncBoardButtons(buttonBoardService);

            //Turn on backlight
            buttonBoardService.Device.SwitchBacklight(true, (byte)buttonBoardService.Storage.CurrentIndexPage);

            // Each button draws itself using this mode's Index value.
            foreach (var button in buttonBoardService.Storage.CurrentButtons)
            {
                button.Refresh(buttonBoardService, this.Mode);
            }
        }

        /// <summary>
        /// Presses that have no meaning in the index view throw rather than being ignored, so a
        /// caller reaching them in this mode gets an exception.
        /// </summary>
        public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Status-change and item-update notifications are ignored, since the index view shows no
        /// per-item state to update.
        /// </summary>
        public override void OnC2CDnDChanged(IButtonBoardService buttonBoardService)
        {
        }
        
        /// <summary>
        /// Clears the shared CurrentButtons list before refilling it from the mapping service, so
        /// earlier buttons are discarded and not merged.
        /// </summary>
        protected override void SyncBoardButtons(IButtonBoardService buttonBoardService)
        {
            buttonBoardService.Storage.CurrentButtons.Clear();
            foreach (var oldButton in buttonBoardService.MappingService.GenerateIndexButtons(buttonBoardService))
            {
                buttonBoardService.Storage.CurrentButtons.Add(oldButton);
            }
        }

        public override void OnC2CPrivacyUpdated(IButtonBoardService buttonBoardService)
        {
        }

        public override void OnGroupItemUpdated(string c9ref, IButtonBoardService buttonBoardService)
        {
        }

        public override void OnIntercomDndUpdated(IButtonBoardService buttonBoardService)
        {
        }

        public override void OnPbxItemsUpdated(IButtonBoardService buttonBoardService)
        {
        }
        public override void OnPbxItemUpdated(IPbxCallItem item, System.Collections.Generic.IEnumerable<PbxButtonBoxPrintItem> printItems, IButtonBoardService buttonBoardService, bool isDisconnected, bool requireFloatUpdate)
        {
        }

        public override void OnRingdownPrivacyUpdated(IButtonBoardService buttonBoardService)
        {
        }

        public override void OnTraderItemUpdated(string c9ref, IButtonBoardService buttonBoardService, bool requireFloatUpdate)
        {
        }

        /// <summary>
        /// Replay refresh does nothing in this mode.
        /// </summary>
        public override void RefreshReplay(IButtonBoardService buttonBoardService)
        {
        }

        public override void OnDialPadStateUpdated(IButtonBoardService buttonBoardService)
        {
        }

        /// <summary>
        /// From here on, every action-button handler throws InvalidOperationException, including
        /// the index button itself, PBX and trader presses and their float variants.
        /// </summary>
        public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnButtonBoardIndexButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnFocusModePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        [System.Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Button-change notification for the obsolete intercom directory is a no-op here.
        /// </summary>
        [System.Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryButtonChanged(IButtonBoardService buttonBoardService)
        {
        }

        public override void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }
   
        public override void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// PBX presses are not dispatched in this mode. Pressing a PBX button raises an exception
        /// instead of placing or muting anything.
        /// </summary>
        public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnPbxFloatButtonPressed(PbxCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnSilenceAllAudioBroadcast(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Trader float presses throw as well, which completes the set of action buttons that index
        /// mode does not accept.
        /// </summary>
        public override void OnTraderFloatButtonPressed(TraderCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new System.InvalidOperationException();
        }
    }
}
