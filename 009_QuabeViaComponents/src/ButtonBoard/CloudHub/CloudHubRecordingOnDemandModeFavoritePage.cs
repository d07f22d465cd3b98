/*
 * Handles presses on the favorite page whose PageMode is RecordingOnDemand. The page holds seven
 * favorite rows and one call-well row. Each press is mapped to an item in the shared favorite
 * cache, which either toggles its recording on the dispatcher or falls back to the activity-mode
 * base handler. After most presses the hub is switched back to activity mode.
 */
using System;
using System.Collections.Generic;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubRecordingOnDemandModeFavoritePage : CloudHubActivityModeFavoritePage
    {
        public CloudHubRecordingOnDemandModeFavoritePage(IFavoritePageCloudHubCache favoritePageCloudHubCache) : base(favoritePageCloudHubCache)
        {
            Rows = new List<ICloudHubPageRow>
            {
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 0),
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 1),
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 2),
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 3),
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 4),
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 5),
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 6),
                new CloudHubActivityModeCallWellPageRow(7),
            };
        }

        public override PageMode PageMode => PageMode.RecordingOnDemand;


        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            // Indexes 7 and 15 never look up a favorite item; they always go to the base handler.
            if (index == 7 || index == 15)
            {
                base.ButtonPressed(cloudHubService, index, pressed);
            }
            else
            {
                // Index 7 is not a favorite slot, so indexes above it shift down by one: index 3
                // reads item 3, and index 9 reads item 8.
                var itemIndex = index > 7 ? index - 1 : index;

                var item = cloudHubService.Storage.FavoritePageCloudHubCache.Items[itemIndex];
                // A blank slot returns here, before the mode switch at the end, so pressing an
                // empty favorite leaves the mode unchanged.
                if (item == BlankDialPadItem.Instance) return;

                var recordingOnDemandAware = item as IRecordingOnDemandAware;
                // only handle recording if we have something to handle
                if (recordingOnDemandAware != null && recordingOnDemandAware.CanToggleRecordingOnDemand())
                {
                    // The toggle runs later on the dispatcher and only for a press. A release
                    // queues an action that does nothing.
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (pressed)
                        {
                            recordingOnDemandAware.ToggleRecording(ToggleRecordingFrom.Ui, true);
                        }
                    }));
                }
                else
                {
                    base.ButtonPressed(cloudHubService, index, pressed); // default on button press event
                }
            }

            // The mode switch to activity is skipped only for index 7 while the hub is in search
            // mode.
            if (index != 7 || cloudHubService.ModeFactory.CurrentMode.Mode != CloudHubMode.Search)
                cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
        }
    }
}
