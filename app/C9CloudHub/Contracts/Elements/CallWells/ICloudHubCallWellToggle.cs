/*
 * Declares toggling a device for a given audio target through the hub service.
 */
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;

namespace C9CloudHub.Contracts.Elements.CallWells
{
    public interface ICloudHubCallWellToggle
    {
        void ToggleDevice(ICloudHubService cloudHubService, AudioDeviceTarget target);
    }
}
