/*
 * Toggles a call well's audio device target through the hub service.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubCallWellToggle
    {
        void ToggleDevice(ICloudHubService cloudHubService, AudioDeviceTarget target);
    }
}
