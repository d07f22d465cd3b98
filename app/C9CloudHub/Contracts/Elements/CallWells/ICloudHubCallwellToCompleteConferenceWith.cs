/*
 * Declares a call well that checks against storage whether a conference can be completed, and
 * joins on a device button press.
 */
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;

namespace C9CloudHub.Contracts.Elements.CallWells
{
    public interface ICloudHubCallwellToCompleteConferenceWith : ICloudHubCallWell
    {
        bool CanCompleteConference(ICloudHubStorage storage);
        void DeviceButtonPressJoin(ICloudHubService cloudHubService, AudioDeviceTarget target);
    }
}
