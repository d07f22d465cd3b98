/*
 * Builds the packet for one button of a silence-mode page-one row: null or blank items, and items
 * missing from the storage button lookup, get the blank packet; volume-controllable items get a
 * highlighted packet; other known items get their normal packet.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubSilenceModeButtonPageRow : CloudHubActivityModeButtonPageRow
    {
        public CloudHubSilenceModeButtonPageRow(int rowIndex, ICloudHubPage cloudHubPage) : base(rowIndex, cloudHubPage)
        {
        }
        protected override object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, int index)
        {
            if (item == null || item == BlankDialPadItem.Instance)
            {
                return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
            }
            ICloudHubButtonCacheItem buttonData;
            // The lookup is keyed by the dial pad item; an item with no cached button data falls
            // through to the blank packet below.
            if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out buttonData))
            {
                if (item is IVolumeControl)
                {
                    return buttonData.ToHighlightedPacket(cloudHubService, index);
                }
                else
                {
                    return buttonData.ToCloudHubPacket(cloudHubService, index);
                }
            }

            return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
        }
    }
}
