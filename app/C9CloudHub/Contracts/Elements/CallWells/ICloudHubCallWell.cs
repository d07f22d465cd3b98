/*
 * Combines cache sync, navigators, a target screen and release into one call-well contract. It
 * adds left and right press handling, matching against items, volume change handling, an LED
 * mapping and blank or ready flags.
 */
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using System;
using C9CloudHub.Contracts.Packets;


namespace C9CloudHub.Contracts.Elements.CallWells
{
    public interface ICloudHubCallWell:
        ICloudHubCallWellCacheItem,
        ICloudHubNavigatorAware,
        ICloudHubVirtualScreenAware,
        ICloudHubReleasable
    {
        AudioDeviceTarget DeviceTarget { get; }
        void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed);
        void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed);
        bool IsReady { get; }
        /// <summary>
        /// These three IsMatched overloads are chosen at compile time by the argument's static
        /// type: call well item, hub call well or dial-pad item.
        /// </summary>
        bool IsMatched(ICallWellItem callWell);
        bool IsMatched(ICloudHubCallWell callWell);
        bool IsMatched(IDialPadItem item);
        /// <summary>
        /// The packet comes back as object, and the method name marks it as a try that may yield
        /// nothing.
        /// </summary>
        object TryGetVolumePacketOnVolumeChanged(ICloudHubService cloudHubService, int volume, int rowNumber);
        /// <summary>
        /// The Guid is nullable, so a call can carry no cancellation id at all.
        /// </summary>
        bool TryCancelVolumeMode(Guid? cancellationId);
        void StartChangingVolume(ICloudHubService cloudHubService, bool increasing);
        void StopChangingVolume(ICloudHubService cloudHubService);
        bool IsBlank { get; }
        object GetUnderlying();
        bool AllowGetDialPadDevice { get; }
        /// <summary>
        /// The LED is derived from a usable-mode value together with the storage.
        /// </summary>
        ICloudHubLed ToCloudHubLed(DrameNix.Common.Components.Audio.DeviceUsableMode mode, ICloudHubStorage storage);
    }
}
