/*
 * Turns button presses on display one into volume changes, using eight rows that each show one
 * volume control. The storage flag IsAdjustVolumeRightColumnButtons picks which half of the
 * sixteen cached items the buttons reach. It also decides which items IsValidForActivity rejects,
 * so press handling and validity stay in step. A press starts a volume change for a matching item,
 * and any release stops it. All instances share one static set of navigators.
 */
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Navigators;
using C9CloudHub.Contracts.Elements.Pages;
using MineTra.Contracts;
using C9CloudHub.Contracts.Elements;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubActivityModeAdjustVolumePage : CloudHubAdjustVolumePageBase, ICloudHubNavigatorAware
    {        
        private static readonly ICloudHubPageNavigators StaticCanFlipPageNavigators;

        // Services
        private readonly ICloudHubService _cloudHubService;

        static CloudHubActivityModeAdjustVolumePage()
        {            
            // Built once in the static constructor, so every instance of this page returns the
            // same navigator object.
            StaticCanFlipPageNavigators = new CloudHubPageNavigators(CloudHubAdjustVolumePreviousNavigator.Instance, CloudHubAdjustVolumeNextNavigator.Instance, CloudHubBackToActivityModeNavigator.Instance);
        }

        public CloudHubActivityModeAdjustVolumePage(ICloudHubService cloudHubService, IPageCloudHubCache pageCache) : base(pageCache)
        {
            _cloudHubService = cloudHubService;
            // There are eight rows for row indices 0 to 7, and each reads its items back from this
            // page.
            Rows = new List<ICloudHubPageRow>()
            {
                new CloudHubActivityModeAdjustVolumePageRow(0, this),
                new CloudHubActivityModeAdjustVolumePageRow(1, this),
                new CloudHubActivityModeAdjustVolumePageRow(2, this),
                new CloudHubActivityModeAdjustVolumePageRow(3, this),
                new CloudHubActivityModeAdjustVolumePageRow(4, this),
                new CloudHubActivityModeAdjustVolumePageRow(5, this),
                new CloudHubActivityModeAdjustVolumePageRow(6, this),
                new CloudHubActivityModeAdjustVolumePageRow(7, this),
            };
        }
        public override PageMode PageMode
        {
            get
            {
                return PageMode.AdjustVolume;
            }
        }
        public override VirtualDevice TargetScreen
        {
            get { return VirtualDevice.DisplayOne; }
        }
        public override Int32 MaxItemsToDisplay
        {
            get { return 16; }
        }
        public override void ButtonPressed(ICloudHubService cloudHubService, Int32 index, Boolean pressed)
        {
            if (pressed)
            {
                // Button indices 8 to 15 form the right column. Which column was pressed is passed
                // on as isRight.
                Boolean isRight = index > 7;
                IDialPadItem item;
                // Both columns map to the same half of the items, for example index 10 with the
                // flag off gives item 2, and index 3 with the flag on gives item 11.
                if (!cloudHubService.Storage.IsAdjustVolumeRightColumnButtons)
                {
                    item = GetItemAtIndex(index > 7 ? index - 8 : index);
                }
                else
                {
                    item = GetItemAtIndex(index > 7 ? index : index + 8);
                }

                // A null item fails every test here, because item?.CallType is null and the is
                // test is false.
                if ((item?.CallType == CallType.UserMedia) || ((item?.CallType == CallType.CloudDialTone) || (item is ICdtBoxOnDialPadItem)))
                {
                    StartChangingVolume(cloudHubService, isRight, item as IVolumeControl);
                }
            }
            else
            {
                // Any release stops the change, whatever its index.
                StopChangingVolume(null);
            }
        }

        public ICloudHubPageNavigators GenerateNavigators()
        {
            return StaticCanFlipPageNavigators;
        }

        public override Boolean IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            Int32 itemIndex = PageCache.Items.IndexOf(item);
            // An item that is not in the cache at all counts as valid.
            if (itemIndex == -1)
            {
                return true;
            }
            // MaxItemsToDisplay / 2 is 8, so the valid items are exactly the half that this page's
            // buttons do not reach.
            if (!cloudHubService.Storage.IsAdjustVolumeRightColumnButtons)
            {
                return itemIndex >= MaxItemsToDisplay / 2;
            }
            return itemIndex < MaxItemsToDisplay / 2;
        }
    }
}
