/*
 * Declares a syncable button cache item that produces packets for a page slot, a volume row, a
 * highlighted state and a symbol state.
 */
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Contracts.Elements.Buttons
{
    public interface ICloudHubButtonCacheItem :
        ICloudHubCacheItem
    {
        /// <summary>
        /// The packet is returned as object, so callers must test its runtime type before passing
        /// it to a typed SendToDevice overload.
        /// </summary>
        object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex);
        object ToVolumeCloudHubPacket(ICloudHubService cloudHubService, int rowIndex);
        object ToHighlightedPacket(ICloudHubService cloudHubService, int buttonPageIndex);
        object ToSymButtonState(ICloudHubService cloudHubService);
    }
}
