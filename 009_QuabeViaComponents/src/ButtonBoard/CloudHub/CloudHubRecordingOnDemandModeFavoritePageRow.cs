/*
 * Picks the packet that paints each favorite button on the recording-on-demand page. Empty slots
 * get a blank packet, items whose recording can be toggled get a highlighted packet, and other
 * items get a normal one.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Pbx.Models;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubRecordingOnDemandModeFavoritePageRow : CloudHubActivityModeFavoritePageRow
    {
        public CloudHubRecordingOnDemandModeFavoritePageRow(IFavoritePageCloudHubCache favoritePageCloudHubCache, int rowIndex) : base(favoritePageCloudHubCache, rowIndex)
        {
        }

        protected override object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, int index)
        {
            if (item == null || item == BlankDialPadItem.Instance)
                return BlankCloudHubButtonCache.Instance.ToFloatCloudHubPacket(cloudHubService, index);

            ICloudHubButtonCacheItem buttonCacheItem;
            // Items missing from the storage's button lookup fall through to the blank cache's
            // regular packet, while null or blank items get its float packet above.
            if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out buttonCacheItem))
            {
                var recordingOnDemandAware = item as IRecordingOnDemandAware;
                // get the user visible state of button - highlight if possible
                if (recordingOnDemandAware != null && recordingOnDemandAware.CanToggleRecordingOnDemand())
                    return buttonCacheItem.ToHighlightedPacket(cloudHubService, index);
                
                return buttonCacheItem.ToCloudHubPacket(cloudHubService, index);
            }

            return ((CloudHubButtonCacheItem<CallUiStates, BlankDialPadItem>)BlankCloudHubButtonCache.Instance).ToCloudHubPacket(cloudHubService, index);
        }
    }
}
