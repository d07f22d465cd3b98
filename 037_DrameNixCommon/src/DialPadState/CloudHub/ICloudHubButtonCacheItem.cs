/*
 * Describes a hub display button that syncs itself and renders as packets. It produces a button or
 * highlighted packet by page index, a volume packet by row, and a button-state object.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubButtonCacheItem : ICloudHubCacheItem
    {
        object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex);
        object ToVolumeCloudHubPacket(ICloudHubService cloudHubService, int rowIndex);
        object ToHighlightedPacket(ICloudHubService cloudHubService, int buttonPageIndex);
        object ToSymButtonState(ICloudHubService cloudHubService);
    }

    /// <summary>
    /// Typed variant: S must be a dial-pad item and is the wrapped source, while T is whatever
    /// connection-state type the implementer tracks.
    /// </summary>
    public interface ICloudHubButtonCacheItem<T, S> : ICloudHubButtonCacheItem
        where S : IDialPadItem
    {
        S Underlying { get; }
        T ConnectionState { get; set; }
        string ButtonLabel { get; set; }
        string ButtonContent { get; set; }
        AudioDeviceTarget AudioDeviceTarget { get; set; }
        AudioDeviceAvailable AudiodeviceSelected { get; set; }
        bool IsPriority { get; set; }
    }
}
