/*
 * Combines the call-well cache, navigator, virtual-screen and release contracts into one hub call
 * well tied to an audio device target. It handles left and right press events and matches itself
 * against call-well items, other hub call wells or dial-pad items. Volume changes run through
 * start and stop calls, a per-change packet lookup and cancellation keyed by an optional Guid.
 */
using System;
using MineTra.Contracts;
using DrameNix.Common.CallWell;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubCallWell : ICloudHubCallWellCacheItem,
        ICloudHubNavigatorAware,
        ICloudHubVirtualScreenAware,
        ICloudHubReleasable
    {
        AudioDeviceTarget DeviceTarget { get; }
        void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed);
        void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed);
        bool IsReady { get; }
        bool IsMatched(ICallWellItem callWell);
        bool IsMatched(ICloudHubCallWell callWell);
        bool IsMatched(IDialPadItem item);
        object TryGetVolumePacketOnVolumeChanged(ICloudHubService cloudHubService, int volume, int rowNumber);
        bool TryCancelVolumeMode(Guid? cancellationId);
        void StartChangingVolume(ICloudHubService cloudHubService, bool increasing);
        void StopChangingVolume(ICloudHubService cloudHubService);
        bool IsBlank { get; }
        object GetUnderlying();
    }
}
