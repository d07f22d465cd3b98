/*
 * Defines the firmware-update page shown on the secondary screen, made of eight firmware message
 * rows with indexes 0 to 7. The page only displays messages: it has no items and ignores button
 * presses. It is never valid for activity, and Sync always reports true.
 */
using System.Collections.Generic;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubFirmwareModePage : CloudHubPageBase
    {
        private readonly ICloudHubService _cloudHubService;

        public CloudHubFirmwareModePage(ICloudHubService cloudHubService)
        {
            _cloudHubService = cloudHubService;
            Title = "Firmware Update";
            // Each row gets its own index, which becomes its row number in the packets it
            // generates for page 2.
            Rows = new List<ICloudHubPageRow>
            {
                new CloudHubFirmwareModeCallWellPageRow(0),
                new CloudHubFirmwareModeCallWellPageRow(1),
                new CloudHubFirmwareModeCallWellPageRow(2),
                new CloudHubFirmwareModeCallWellPageRow(3),
                new CloudHubFirmwareModeCallWellPageRow(4),
                new CloudHubFirmwareModeCallWellPageRow(5),
                new CloudHubFirmwareModeCallWellPageRow(6),
                new CloudHubFirmwareModeCallWellPageRow(7)
            };
        }
        
        public override PageMode PageMode => PageMode.Firmware;

        public override VirtualDevice TargetScreen => VirtualDevice.Secondary;

        public override int MaxItemsToDisplay => 12;
        
        /// <summary>
        /// Every index returns null because this page holds no dial-pad items.
        /// </summary>
        public override IDialPadItem GetItemAtIndex(int index)
        {
            return null;
        }

        /// <summary>
        /// Button presses have no effect while this page is shown.
        /// </summary>
        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
        }

        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            return false;
        }

        /// <summary>
        /// Returning true reports the page as in sync without doing any work.
        /// </summary>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            return true;
        }
    }
}
