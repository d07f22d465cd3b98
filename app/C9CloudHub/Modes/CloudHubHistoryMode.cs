/*
 * Runs the hub's history mode. It rebuilds the history page (page two) from cached storage when
 * the mode loads and whenever pages are updated, and it keeps the button page (page one) current.
 * Every button press and call-well update first asks the mode factory to switch to activity mode,
 * then still runs the inherited activity handling on this instance. All state is shared through
 * cloudHubService.Storage: page caches, the page index, the selected call well, the preselected
 * device and the LEDs. Repaint and volume events do nothing in this mode.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Page;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9CloudHub.Modes
{
    public class CloudHubHistoryMode : CloudHubActivityMode
    {
        public CloudHubHistoryMode(ILogService logService)
            : base(logService)
        {

        }

        public override CloudHubMode Mode => CloudHubMode.HistoryMode;

        public override void OnLoaded(ICloudHubService cloudHubService)
        {
            // Without a cached history page nothing is built, so the unseen call history count is
            // not reset either.
            if (cloudHubService.Storage.HistoryPageCloudHubCache != null)
            {
                // Create and update new page two:
                cloudHubService.Storage.SetPage(
                    new CloudHubHistoryModeHistoryPage(
                        cloudHubService.Storage.HistoryPageCloudHubCache,
                        cloudHubService.Storage.HistoryModeCurrentPageIndex));

                // Page two is always set once the history cache exists, but the unseen count
                // reset, the viewport update and the refresh also need a page one cache.
                if (cloudHubService.Storage.PageOneCache != null)
                {
                    cloudHubService.ResetUnseenCallHistoryCount();
                    this.UpdateFloatViewport(cloudHubService);

                    // Refresh current page:
                    this.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
                }
            }
        }

        public override void OnUnloading(ICloudHubService cloudHubService)
        {

        }

        public override void UpdateCallWell(ICloudHubService cloudHubService, ICloudHubCallWell matchedCallWell)
        {
            // The switch is requested first; the base call still runs on this object, so the call
            // well update is not lost.
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.ActivityMode);

            base.UpdateCallWell(cloudHubService, matchedCallWell);
        }

        /// <summary>
        /// Only page one is rebuilt here and the existing history page is left as it is;
        /// disableModeChange is not read in this override.
        /// </summary>
        public override void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false)
        {
            // Save page one cache:
            cloudHubService.Storage.PageOneCache = pageOne;

            // Create and update new page one:
            cloudHubService.Storage.SetPage(
                new CloudHubActivityModeButtonPage(cloudHubService.Storage.PageOneCache));

            // Refresh current page one:
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

            this.UpdateFloatViewport(cloudHubService);
        }

        public override void UpdatePages(ICloudHubService cloudHubService, IList<IPageCloudHubCache> pages, IPageCloudHubCache pageOne, IPageCloudHubCache favoritePageCloudHubCache)
        {
            // Save page one cache:
            cloudHubService.Storage.Pages = pages;
            cloudHubService.Storage.PageOneCache = pageOne;
            // A non-null cache that is not an IFavoritePageCloudHubCache throws
            // InvalidCastException here, and storage already holds the new pages and page one.
            cloudHubService.Storage.FavoritePageCloudHubCache = (IFavoritePageCloudHubCache)favoritePageCloudHubCache;
            // Sixteen pages per go-to page, rounded up: 33 pages give Math.Ceiling(2.0625) = 3, 16
            // give 1 and 0 give 0.
            cloudHubService.Storage.GoToPageMaxNumberOfPages = (int)Math.Ceiling(pages.Count / 16.0);

            // Create and update new page one:
            cloudHubService.Storage.SetPage(
                new CloudHubActivityModeButtonPage(cloudHubService.Storage.PageOneCache));

            // Refresh current page one:
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

            // The history page is rebuilt only when a history cache exists, and it reuses the
            // stored page index so the user stays on the same history page.
            if (cloudHubService.Storage.HistoryPageCloudHubCache != null)
            {
                // Create and update new page two:
                cloudHubService.Storage.SetPage(
                    new CloudHubHistoryModeHistoryPage(
                        cloudHubService.Storage.HistoryPageCloudHubCache,
                        cloudHubService.Storage.HistoryModeCurrentPageIndex));

                // Here the viewport is updated before page two is refreshed, and the unseen count
                // is not reset as it is in OnLoaded.
                this.UpdateFloatViewport(cloudHubService);

                // Refresh current page two:
                this.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
            }
        }

        /// <summary>
        /// Hold, release, volume and dial pad presses all follow the same pattern: request activity
        /// mode, then run the inherited handler with the same arguments.
        /// </summary>
        public override void PressHoldButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.ActivityMode);
            base.PressHoldButton(cloudHubService, pressed);
        }

        public override void PressReleaseButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.ActivityMode);
            base.PressReleaseButton(cloudHubService, pressed);
        }

        public override void PressVolumeDownButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.ActivityMode);
            base.PressVolumeDownButton(cloudHubService, pressed);
        }

        public override void PressVolumeUpButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.ActivityMode);
            base.PressVolumeUpButton(cloudHubService, pressed);
        }

        public override void PressDialPadButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.ActivityMode);
            base.PressDialPadButton(cloudHubService, index, pressed);
        }

        public override void UpdateDeviceUsability(ICloudHubService cloudHubService, AudioDeviceTarget audioDeviceTarget)
        {
            // The target argument is not used; the only effect is an LED refresh when the LEDs are
            // synced.
            cloudHubService.Storage.Leds.RefreshIfSynced();
        }

        /// <summary>
        /// A real device becomes the selected call well. For None, a well is picked only if there
        /// is no dial pad device and the current call well is blank.
        /// </summary>
        public override void SetDevicePreSelection(ICloudHubService cloudHubService, AudioDeviceTarget selectedDevice)
        {
            // Save the selected device:
            cloudHubService.Storage.PreSelectedDevice = selectedDevice;

            // If we are using a speed dial:
            if (selectedDevice != AudioDeviceTarget.None)
            {
                // Set it as a temporary call well target:
                cloudHubService.Storage.SelectedCallWell = selectedDevice;
            }
            // Otherwise, if there's no dial pad device and we don't have a CW, join the first valid one:
            else if (cloudHubService.Storage.DialPadDevice == AudioDeviceTarget.None &&
                     cloudHubService.Storage.GetCurrentCallWell().IsBlank)
            {
                // This takes the first non-blank well in the order GetCallWells returns; for
                // example, with wells blank, A, B it picks A.
                ICloudHubCallWell validCallWell = cloudHubService.Storage.GetCallWells().FirstOrDefault(c => !c.IsBlank);
                if (validCallWell != null)
                {
                    this.SetCurrentCallWell(cloudHubService, validCallWell.DeviceTarget);
                }
                else
                {
                    // When every well is blank or there are none, the selection falls back to
                    // Default.
                    this.SetCurrentCallWell(cloudHubService, AudioDeviceTarget.Default);
                }
            }

            // The LEDs are refreshed on every path, including when the selection did not change.
            cloudHubService.Storage.Leds.RefreshIfSynced();
        }

        /// <summary>
        /// This only stores the selection and makes no mode switch, unlike the press handlers.
        /// </summary>
        public override void SetCurrentCallWell(ICloudHubService cloudHubService, AudioDeviceTarget audioDeviceTarget)
        {
            cloudHubService.Storage.SelectedCallWell = audioDeviceTarget;
        }

        /// <summary>
        /// Repaint and both volume updates below have no effect while this mode is active.
        /// </summary>
        public override void RepaintCurrentCallWell(ICloudHubService cloudHubService, ICloudHubCallWell callWellItem, CloudHubCallWellSyncResult syncResult)
        {

        }

        public override void UpdateCallWellVolume(ICloudHubService cloudHubService, IDialPadItem item, int volume)
        {

        }

        public override void UpdatePbxCallWellVolume(ICloudHubService cloudHubService, IConnectionUnderlying connectionUnderlying, int volume)
        {

        }

        public override void RefreshHistory(ICloudHubService cloudHubService)
        {
            // This refreshes whatever storage holds as page two, which is the history page set by
            // OnLoaded or UpdatePages.
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
        }

        public override void OnClearCallHistory(ICloudHubService cloudHubService, ICloudHubPage page, params CallType[] targetCallTypes)
        {
            // When the caller passes no call types, targetCallTypes is an empty array, not null.
            this.RefreshPage(cloudHubService, page, targetCallTypes);
        }
    }
}
