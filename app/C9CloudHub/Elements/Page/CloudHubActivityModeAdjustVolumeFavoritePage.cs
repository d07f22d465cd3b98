/*
 * Defines the favorites page in adjust-volume mode, shown on the second display. It has seven
 * favorite rows and a call-well row. Pressing a favorite button maps the button index to a
 * favorite index and starts changing that item's volume. Releasing any button stops it. The
 * call-well buttons are passed to the current call well instead.
 */
using System.Collections.Generic;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Navigators;
using DrameNix.Common.DialPadState;
using MineTra.Contracts;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubActivityModeAdjustVolumeFavoritePage : CloudHubAdjustVolumePageBase, ICloudHubNavigatorAware
    {
        /// <summary>
        /// One shared set of blank navigators, returned for every instance.
        /// </summary>
        private static readonly ICloudHubPageNavigators StaticNavigators = new CloudHubPageNavigators(
            CloudHubBlankNavigator.Instance,
            CloudHubBlankNavigator.Instance,
            CloudHubBlankNavigator.Instance);

        public CloudHubActivityModeAdjustVolumeFavoritePage(
            ICloudHubService cloudHubService,
            IPageCloudHubCache favoritePageCache)
            : base(favoritePageCache)
        {
            // Rows 0 to 6 hold favorites and row 7 is the call well; each row has a left and a
            // right button.
            Rows = new List<ICloudHubPageRow>
            {
                new CloudHubActivityModeFavoriteAdjustVolumePageRow(0, this),
                new CloudHubActivityModeFavoriteAdjustVolumePageRow(1, this),
                new CloudHubActivityModeFavoriteAdjustVolumePageRow(2, this),
                new CloudHubActivityModeFavoriteAdjustVolumePageRow(3, this),
                new CloudHubActivityModeFavoriteAdjustVolumePageRow(4, this),
                new CloudHubActivityModeFavoriteAdjustVolumePageRow(5, this),
                new CloudHubActivityModeFavoriteAdjustVolumePageRow(6, this),
                new CloudHubActivityModeCallWellPageRow(7),
            };
        }
        
        public override PageMode PageMode => PageMode.AdjustVolume;
        public override VirtualDevice TargetScreen => VirtualDevice.DisplayTwo;
        /// <summary>
        /// Seven favorite rows with two columns give 14 items.
        /// </summary>
        public override int MaxItemsToDisplay => 14;
        public ICloudHubPageNavigators GenerateNavigators() => StaticNavigators;

        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            // Index 7 is the left call-well button and 15 the right one; both go to the current
            // call well for press and release.
            if (index == 7)
            {
                cloudHubService.Storage.GetCurrentCallWell().CloudHubLeftCallWellPress(cloudHubService, pressed);
                return;
            } 
            
            if(index == 15)
            {
                cloudHubService.Storage.GetCurrentCallWell().CloudHubRightCallWellPress(cloudHubService, pressed);
                return;
            }

            if (pressed)
            {
                var right = index > 7;
                // With the right-column flag set, index 9 maps to 8 and index 2 to 9. With it
                // clear, index 9 maps to 1 and index 2 stays 2.
                var favorites = cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons
                    ? index > 7 ? index - 1 : index + 7
                    : index > 7 ? index - 8 : index;
                var item = GetItemAtIndex(favorites);

                // Only private, private-sub and CDT box items start a volume change, with right
                // true for buttons in the right column.
                if (item is { CallType: CallType.Private } or { CallType: CallType.PrivateSub } 
                    or ICdtBoxOnDialPadItem)
                {
                    StartChangingVolume(cloudHubService, right, item as IVolumeControl);
                }
            }
            else
            {
                // A release of any favorite button stops whatever volume change is running.
                StopChangingVolume(null);
            }
        }

        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            return true;
        }
    }
}
