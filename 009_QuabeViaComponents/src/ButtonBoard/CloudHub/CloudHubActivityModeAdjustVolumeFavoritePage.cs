/*
 * Provides the volume-adjust view of the activity-mode favorite page. It has seven two-button
 * favorite rows above one call-well row and shows blank navigators. Button indexes 7 and 15 go to
 * the left and right call-well controls. Other presses map to a favorite item and start a volume
 * change, and any other release stops it.
 */
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using System.Collections.Generic;
using ICdtBoxOnDialPadItem = QuabeVia.Components.Cdt.ICdtBoxOnDialPadItem;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubActivityModeAdjustVolumeFavoritePage : CloudHubAdjustVolumePageBase, ICloudHubNavigatorAware
    {
        /// <summary>
        /// Built once for the type, so GenerateNavigators returns the same instance with all three
        /// navigators blank.
        /// </summary>
        private static readonly ICloudHubPageNavigators StaticNavigators;

        static CloudHubActivityModeAdjustVolumeFavoritePage()
        {
            StaticNavigators = new CloudHubPageNavigators(
                CloudHubBlankNavigator.Instance,
                CloudHubBlankNavigator.Instance,
                CloudHubBlankNavigator.Instance);
        }

        /// <summary>
        /// Rows 0 to 6 hold favorite items and row 7 holds the call wells.
        /// </summary>
        public CloudHubActivityModeAdjustVolumeFavoritePage(ICloudHubService cloudHubService, IPageCloudHubCache favoritePageCache)
            : base(favoritePageCache)
        {
            // Different from base class is that there is a 1 row of call wells at the bottom
            Rows = new List<ICloudHubPageRow>
                   {
                       new CloudHubActivityModeFavoriteAdjustVolumePageRow(0, this),
                       new CloudHubActivityModeFavoriteAdjustVolumePageRow(1, this),
                       new CloudHubActivityModeFavoriteAdjustVolumePageRow(2, this),
                       new CloudHubActivityModeFavoriteAdjustVolumePageRow(3, this),
                       new CloudHubActivityModeFavoriteAdjustVolumePageRow(4, this),
                       new CloudHubActivityModeFavoriteAdjustVolumePageRow(5, this),
                       new CloudHubActivityModeFavoriteAdjustVolumePageRow(6, this),
                       new CloudHubActivityModeCallWellPageRow(7)
                   };
        }

        public override PageMode PageMode => PageMode.ActivityModeAdjustVolumeFavorite;

        public override VirtualDevice TargetScreen => VirtualDevice.ButtonDisplay;

        /// <summary>
        /// Buttons 0–6 and 8–14 carry items, fourteen in all, because indexes 7 and 15 are the
        /// call-well buttons.
        /// </summary>
        public override int MaxItemsToDisplay => 14;

        public ICloudHubPageNavigators GenerateNavigators()
        {
            return StaticNavigators;
        }

        public override void ButtonPressed(
            ICloudHubService cloudHubService,
            int index,
            bool pressed)
        {
            // Call-well buttons forward both press and release, and return before the volume
            // handling.
            if (index == 7)
            {
                cloudHubService.Storage.GetCurrentCallWell().CloudHubLeftCallWellPress(cloudHubService, pressed);
                return;
            }

            if (index == 15)
            {
                cloudHubService.Storage.GetCurrentCallWell().CloudHubRightCallWellPress(cloudHubService, pressed);
                return;
            }

            if (pressed)
            {
                var rightButtons = index > 7;
                IDialPadItem dialPadItem;
                // With right-column mode on, index 3 maps to item 10 and index 9 to item 8. With
                // it off, index 3 maps to item 3 and index 9 to item 1.
                if (cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons)
                {
                    dialPadItem = GetItemAtIndex(rightButtons ? index - 1 : index + 7);
                }
                else
                {
                    dialPadItem = GetItemAtIndex(rightButtons ? index - 8 : index);
                }

                // Only voice-call, C2C pickup or CDT box items start a volume change. The
                // rightButtons side is passed along with the item.
                if (dialPadItem?.CallType == CallType.VoiceCall || dialPadItem?.CallType == CallType.C2CPickUp || dialPadItem is ICdtBoxOnDialPadItem)
                {
                    StartChangingVolume(cloudHubService, rightButtons, dialPadItem as IVolumeControl);
                }
            }
            else
            {
                // Any release other than 7 or 15 stops the volume change, whatever item the button
                // held.
                StopChangingVolume(null);
            }
        }

        // Anything can be added to activity mode favorite page on AdjustVolume
        public override bool IsValidForActivity(
            ICloudHubService cloudHubService,
            IDialPadItem item)
        {
            // Always true, so every item is accepted for this page.
            return true;
        }
    }
}
