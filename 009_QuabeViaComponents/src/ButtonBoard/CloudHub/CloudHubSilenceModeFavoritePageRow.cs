/*
 * Builds the packet for one button of a silence-mode favorite row: null or blank items get the
 * float blank packet, and items found in the storage button lookup get a highlighted packet when
 * they are volume-controllable and their normal packet otherwise.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubSilenceModeFavoritePageRow : CloudHubActivityModeFavoritePageRow
    {
        public CloudHubSilenceModeFavoritePageRow(IFavoritePageCloudHubCache favoritePageCloudHubCache, int rowIndex)
            : base(favoritePageCloudHubCache, rowIndex)
        {
        }
        protected override object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, int index)
        {
            if (item == null || item == BlankDialPadItem.Instance)
            {
                return BlankCloudHubButtonCache.Instance.ToFloatCloudHubPacket(cloudHubService, index);
            }
            ICloudHubButtonCacheItem buttonData;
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

            // An item with no cached button data gets the regular blank packet, not the float
            // variant used above for null or blank items.
            return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
        }
    }
}
