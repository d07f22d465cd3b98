/*
 * Drives the left-screen activity-mode volume page. Eight CloudHubActivityModeAdjustVolumePageRow
 * rows each show one item. The storage flag IsAdjustVolumeRightColumnButtons selects which half of
 * the cached items is on display: list indexes 0–7 when it is off, 8–15 when it is on. Button
 * presses go through the same flag to find an item, then start or stop volume changes on it.
 * IsValidForActivity reports which items lie outside the displayed half.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using QuabeVia.Components.Cdt;
using System.Collections.Generic;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubActivityModeAdjustVolumePage : CloudHubAdjustVolumePageBase, ICloudHubNavigatorAware
    {
        #region Variables

        /// <summary>
        /// Built once in the static constructor; GenerateNavigators returns this same set from
        /// every instance.
        /// </summary>
        private static readonly ICloudHubPageNavigators StaticCanFlipPageNavigators;
        private readonly ICloudHubService _cloudHubService;

        #endregion

        #region Constructor

        static CloudHubActivityModeAdjustVolumePage()
        {
            StaticCanFlipPageNavigators = new CloudHubPageNavigators(
                CloudHubAdjustVolumePreviousNavigator.Instance,
                CloudHubAdjustVolumeNextNavigator.Instance,
                CloudHubBackToActivityModeNavigator.Instance);
        }

        public CloudHubActivityModeAdjustVolumePage(ICloudHubService cloudHubService, IPageCloudHubCache pageCache)
            : base(pageCache)
        {
            _cloudHubService = cloudHubService;
            Rows = new List<ICloudHubPageRow>
            {
                new CloudHubActivityModeAdjustVolumePageRow(0, this),
                new CloudHubActivityModeAdjustVolumePageRow(1, this),
                new CloudHubActivityModeAdjustVolumePageRow(2, this),
                new CloudHubActivityModeAdjustVolumePageRow(3, this),
                new CloudHubActivityModeAdjustVolumePageRow(4, this),
                new CloudHubActivityModeAdjustVolumePageRow(5, this),
                new CloudHubActivityModeAdjustVolumePageRow(6, this),
                new CloudHubActivityModeAdjustVolumePageRow(7, this)
            };

        }

        #endregion

        #region Properties

        public override PageMode PageMode
        {
            get { return PageMode.AdjustVolumesActivityModePage; }
        }

        public override VirtualDevice TargetScreen
        {
            get { return VirtualDevice.LeftScreen; }
        }

        public override int MaxItemsToDisplay
        {
            get { return 16; }
        }

        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            // Buttons 8–15 form the right column, and this side is handed to StartChangingVolume.
            bool isRightSide = index > 7;

            if (pressed == true)
            {
                IDialPadItem item;

                // Both physical columns map onto the one displayed half. With the flag off, button
                // 10 resolves to item 2 and button 3 to item 3. With it on, button 3 resolves to
                // item 11 and button 10 to item 10.
                if (cloudHubService.Storage.IsAdjustVolumeRightColumnButtons == false)
                {
                    item = GetItemAtIndex(index > 7 ? index - 8 : index);
                }
                else
                {
                    item = GetItemAtIndex(index > 7 ? index : index + 8);
                }

                // Only non-phone, streaming or CDT box items start a volume change. A null item
                // fails all three tests and is ignored.
                if (item?.CallType == CallType.NonPhone || item?.CallType == CallType.Streaming || item is ICdtBoxOnDialPadItem)
                {
                    StartChangingVolume(cloudHubService, isRightSide, item as IVolumeControl);
                }
            }
            else
            {
                // Any release stops the change, whichever button it comes from.
                StopChangingVolume(null);
            }
        }
        #endregion

        #region Methods

        public ICloudHubPageNavigators GenerateNavigators()
        {
            return StaticCanFlipPageNavigators;
        }
        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            var index = PageCache.Items.IndexOf(item);

            if (index == -1)
                return true;

            // Half of 16 is 8. With the flag off, items 0–7 are shown, so only items 8 and up are
            // valid; with it on, the reverse holds. Item 3, for example, is invalid with the flag
            // off and valid with it on.
            if (cloudHubService.Storage.IsAdjustVolumeRightColumnButtons == false)
            {
                return index >= MaxItemsToDisplay / 2;
            }

            return index < MaxItemsToDisplay / 2;
        }
        #endregion
    }
}
